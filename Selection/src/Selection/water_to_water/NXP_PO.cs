/*
 * Configures one polyvalent water-to-water unit from a commercial code, loads its stored data,
 * pumps and recovery nominal curve, and runs the shared WaterToWater calculation for cooling,
 * heating, recovery and combined recovery. One of the Init overloads must run first: it creates or
 * adopts a ConfigEngine and sets the default water limits through Setup. GetUnitData is the main
 * entry. It reloads data only when the commercial code changes, keeping the loaded structure in DS
 * and the code in oldComCode, and then calls calcWorkingModes. calcWorkingModes builds the
 * per-mode inputs from those limits, fixed polynomial coefficients, one fixed envelope and
 * per-size exchanger coefficients. TechnicalDocument and GetEnvelopes read the same cached state
 * afterwards.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static zentaVio.Generic;
using PageDocument;

#endregion

namespace Selection.water_to_water
{
    /// <summary>
    /// Overrides the _Base hooks with this unit's data loading, calculation, envelope and document
    /// output. unitCode is always set to "NXP", whichever Init overload runs.
    /// </summary>
    class NXP_PO : _Base
    {
        /// <summary>
        /// Filled by wLetturaCurva each time a new commercial code loads. calcWorkingModes reads
        /// entries Curv.C[1,2,n] from it: n = 1 to 3 give recovery capacity, power and current, n =
        /// 4 and 5 feed the recovery exchanger coefficients, and n = 6, 7 and 9 are used for
        /// combined recovery.
        /// </summary>
        private ISDIAGRAMS RecoveryNominalData;
        /// <summary>
        /// Read from the engine on each new code and passed to both LoadOldValues and
        /// wLetturaCurva, so both loads use the same data version.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Operating voltage, which goes to LoadPumpList and to the WaterToWater calculation;
        /// nominalVolt is the voltage given alongside it as the nominal value. They differ only for
        /// power_supply "5" (500 against 400).
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData from the plumbing options. If either flag is true, GetKcoeff
        /// switches to its alternative tables.
        /// </summary>
        private bool isDoubleUserPump;
        private bool isDoubleRecPump;

        /// <summary>
        /// Standalone setup: this instance creates its own ConfigEngine for the given unit code and
        /// owns the commercial code written into it.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NXP";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matching is bound only for a Checking selection; the linked overload derives selType
            // back from this same flag.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // While unlinked, GetUnitData and GetEnvelopes overwrite the engine's CommercialCode
            // with the code they receive.
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Linked setup: the caller's engine is reused as is, and its commercial code is never
        /// written by this class.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NXP";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the default, minimum and maximum leaving temperatures and temperature differences
        /// for each mode and water side, and marks the unit's family and type. It runs once per
        /// Init, before any data is loaded.
        /// </summary>
        private void Setup()
        {
            // Initialises the recovery curve structure so it exists before the first wLetturaCurva
            // call fills it.
            zentaVio.Generic.StructureInit(ref RecoveryNominalData);
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 2;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
            COOLING_USR_WATER_OUT_MIN = 4;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 2;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;
            // In heating the two water sides swap roles. The source-side heating limits reuse the
            // user-side cooling limits, and the user-side heating limits reuse the source-side
            // cooling limits; only the default values differ.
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
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            COOLING_GEO_WATER_DT_MIN = 2;
            HEATING_USR_WATER_DT_MIN = 2;
            RECOVERY_WATER_OUT = 45;

            // Marks the unit as water condensed, polyvalent and gas reversible.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.Polyvalent;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Returns true when the resulting DS has no error messages, and always passes DS back
        /// through unitDS. With CalculateToo false the data is only loaded, or left as cached, and
        /// no calculation runs. For example, two calls with the same code load once and calculate
        /// twice.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the stored data is kept and only the unlinked
            // engine's code is refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The cached structure is reused through ClearAndCopyDataButKeepingPumps. If
                    // DS then carries any message, those messages go to the caller and false is
                    // returned before any calculation.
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
                // New code: DS is rebound to the caller's structure and everything is reloaded.
                // oldComCode is set only once loading has succeeded, so a code that fails to parse
                // or load is retried on the next call.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                // Reading the size key is what parses the code, so the parsing-error check can
                // only come after it.
                DS.UnitSize = unitConfig.GetKey("size");
                // On a parse error the method returns false with DS already bound to the caller's
                // structure and oldComCode still empty.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                else
                {
                    unitVersion = unitConfig.ReadDbSearchVersion();
                    DS.ClearData();
                    DS.rateItaly = unitConfig.UnitRateIta;
                    DS.rateForeign = unitConfig.UnitRateExp;

                    // Example: power_supply "5" runs the unit at 500 V with 400 V nominal data;
                    // any value other than "4" or "5" gives 400/400.
                    switch (unitConfig.GetKey("power_supply"))
                    {
                        case "4":
                            unitVolt = 230;
                            nominalVolt = 230;
                            break;

                        case "5":
                            unitVolt = 500;
                            nominalVolt = 400;
                            break;

                        default:
                            unitVolt = 400;
                            nominalVolt = 400;
                            break;
                    }

                    // A failed load adds a non-clearable DataLoading message and stops before
                    // pumps, curves or calculation are touched.
                    if (!DS.LoadOldValues(unitCode, unitVersion, "T", null, null))
                    {
                        DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                        return false;
                    }
                    // The drawing gets an "_SP" suffix only when the technical space data is not
                    // empty.
                    DS.GeneralData.Dimensions.DrawingName = $"WaterFrames_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                    // Must follow LoadOldValues, because the pump currents are added onto the FLA
                    // and LRA values that load has just set.
                    loadPlumbingData();
                    zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out RecoveryNominalData, "1");
                }
                // Marks the load as complete, so the next call with this code takes the cached
                // branch.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Under the EN14511_2013 rule ESEER is forced to 0 after the calculation, overriding
            // whatever the run produced.
            if (DS.CalculationRule == CalculationRules.EN14511_2013)
            {
                DS.GeneralData.Cooling.ESEER = 0;
            }

            // DS is handed back even when the return value is false, so the caller can read its
            // messages.
            unitDS = DS;
            return DS.Messages.HasErrors() == false;
        }

        /// <summary>
        /// Always false, so no part-load calculation is offered for this unit.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// The unit's own envelope is returned only when the engine now holds the requested code. A
        /// linked engine whose code differs falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Returns null until both the engine and a loaded DS exist. Otherwise it builds the
        /// document from the cooling results and the exchanger and hydro-kit data.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            // A pump option whose engine value is "°" is passed as null instead of its option
            // name.
            return zentaVio.Generic.GetTechnicalDocument(language,
                                                unitConfig,
                                                "model",
                                                false,

                                                DS.Results.Cooling.Capacity,
                                                DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                DS.Results.Cooling.InnerExchanger.InletTemperature,
                                                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                null,
                                                DS.GeneralData.InnerExchanger.Connections(),
                                                DS.GeneralData.RecoveryExchanger.Connections(),

                                                //pompe cooling
                                                null,
                                                0,
                                                0,
                                                0,
                                                0,
                                                0,
                                                unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                                                DS.Results.Cooling.InnerPumps.Count,

                                                //vaso cooling
                                                DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                                                DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                                                0,
                                                0,

                                                //pompe Heating
                                                unitConfig.IsValue("pump_rec", "°") ? null : "pump_rec",
                                                DS.Results.Recovery.InnerPumps.Count,

                                                //vasoheating
                                                DS.GeneralData.RecoveryExchanger.HydroKit.ExpansionNumber,
                                                DS.GeneralData.RecoveryExchanger.HydroKit.ExpansionCapacity,
                                                0,
                                                0,
                                                mSystem_converter);
        }

        #region "..........PRIVATVE METHODS..........."

        /// <summary>
        /// Commercial code of the last complete load; the empty string means nothing is cached.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Builds the inputs for four modes (cooling, heating, recovery and combined recovery),
        /// rearranges the pump and exchanger results by plant_type, and runs one WaterToWater
        /// calculation on DS. Run and message merging come last, so every DS.Results change made
        /// here is in place before the calculation reads it.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater userMode;
            WaterToWater.UnitInfo auxUserMode = new WaterToWater.UnitInfo();

            WaterToWater.UnitInfo coolingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heatingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo combinedHeatingInfo = new WaterToWater.UnitInfo();

            //cooling
            coolingInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolingInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolingInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolingInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // When a circuit has pumps, the exchanger coefficient comes from the per-size table in
            // GetKcoeff; otherwise the loaded exchanger value is used. The same rule repeats for
            // each side and mode below.
            if (DS.Results.Cooling.OuterPumps.Count > 0)
                coolingInfo.outer_exchanger.Kcoefficient = GetKcoeff(poliMode.Cooling, false);
            else
                coolingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            coolingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            coolingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            coolingInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolingInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolingInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolingInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            if (DS.Results.Cooling.InnerPumps.Count > 0)
                coolingInfo.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.Cooling, true);
            else
                coolingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coolingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coolingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            coolingInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            coolingInfo.Power = DS.GeneralData.Cooling.Power;
            coolingInfo.Current = DS.GeneralData.Cooling.Current;
            // Fixed polynomial coefficients, already divided by 1000 in loadPolyData.
            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            heatingInfo.Capacity = DS.GeneralData.Heating.Capacity;
            heatingInfo.Power = DS.GeneralData.Heating.Power;
            heatingInfo.Current = DS.GeneralData.Heating.Current;
            // Plant type 2 heating starts from the user pumps, as loadPlumbingData loads it, also
            // on a repeat call, where the last run left the recovery pumps in heating.
            if (unitConfig.IsValue("plant_type", "2"))
                DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            heatingInfo.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            heatingInfo.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            heatingInfo.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            heatingInfo.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            if (DS.Results.Heating.OuterPumps.Count > 0)
                heatingInfo.outer_exchanger.Kcoefficient = GetKcoeff(poliMode.Heating, false);
            else
                heatingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            heatingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            heatingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            heatingInfo.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            heatingInfo.inner_exchanger.DT = HEATING_USR_WATER_DT;
            heatingInfo.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            heatingInfo.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            if (DS.Results.Heating.InnerPumps.Count > 0)
                heatingInfo.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.Heating, true);
            else
                heatingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            heatingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            heatingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            heatingInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heatingInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heatingInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // For plant_type "2", JollyData saves a copy of the heating results. auxUserMode keeps
            // the plain heating inputs, and the heating results take the recovery exchangers and
            // pumps, so the heating slot then describes recovery.
            if (unitConfig.IsValue("plant_type", "2"))
            {
                DS.Results.JollyData = DS.Results.Heating.DeepCopy();

                auxUserMode = heatingInfo.DeepCopy();
                // Copies are used so that the later run writing into Heating leaves the Recovery
                // results untouched.
                DS.Results.Heating.OuterExchanger = DS.Results.Recovery.OuterExchanger.DeepCopy();
                DS.Results.Heating.InnerExchanger = DS.Results.Recovery.InnerExchanger.DeepCopy();
                DS.Results.Heating.InnerPumps = DS.Results.Recovery.InnerPumps.DeepCopy();
            }
            else
            {
                // For other plant types no extra user mode is passed. Recovery becomes a copy of
                // Heating, which at this point already holds the recovery pumps copied on the line
                // before.
                auxUserMode = null;
                DS.Results.Heating.InnerPumps = DS.Results.Recovery.InnerPumps.DeepCopy();
                DS.Results.Recovery = DS.Results.Heating.DeepCopy();
            }

            //new recovery
            combinedHeatingInfo = heatingInfo.DeepCopy();
            // combinedHeatingInfo has just been copied from heatingInfo, so it keeps the heating
            // temperatures and envelopes. From here heatingInfo is overwritten with recovery data,
            // and the copy must stay ahead of this line. The int casts truncate: 123.9 becomes
            // 123.
            heatingInfo.Capacity = (int)RecoveryNominalData.Curv.C[1 , 2,1];
            heatingInfo.Power = (int)RecoveryNominalData.Curv.C[1 , 2,2];
            heatingInfo.Current = RecoveryNominalData.Curv.C[1 , 2,3];
            // Without outer pumps, the coefficient is computed from the recovery capacity minus
            // the thermal dispersion share of power. For example, with capacity 100, power 25 and
            // dispersion 0.04, the cast gives 1, so 99 is used, with fixed ΔT 3 and 8.5.
            if (DS.Results.Heating.OuterPumps.Count > 0)
                heatingInfo.outer_exchanger.Kcoefficient = GetKcoeff(poliMode.Recovery, false);
            else
                heatingInfo.outer_exchanger.Kcoefficient = CalcKcoeff(heatingInfo.Capacity - (int)(heatingInfo.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion),
                                                                      3, 8.5, RecoveryNominalData.Curv.C[1 , 2,5]);
            // By now Heating.InnerPumps holds the recovery pumps in both branches, so this count
            // decides between the table and CalcKcoeff. CalcKcoeff uses the user outlet minus half
            // the user ΔT.
            if (DS.Results.Heating.InnerPumps.Count > 0)
                heatingInfo.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.Recovery, true);
            else
                heatingInfo.inner_exchanger.Kcoefficient = CalcKcoeff(heatingInfo.Capacity,
                                                                      HEATING_USR_WATER_DT,
                                                                      HEATING_USR_WATER_OUT - HEATING_USR_WATER_DT / 2,
                                                                      RecoveryNominalData.Curv.C[1 , 2,4]);

            //new combined recovery
            combinedHeatingInfo.Capacity = (int)RecoveryNominalData.Curv.C[1 , 2,6];
            // The combined mode takes its capacity and power from curve entries 6 and 7. Its inner
            // coefficient falls back to CalcKcoeff with the recovery water limits and curve entry
            // 9.
            combinedHeatingInfo.Power = (int)RecoveryNominalData.Curv.C[1 , 2,7];
            if (DS.Results.Recovery.InnerPumps.Count > 0)
                combinedHeatingInfo.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.CombinedRecovery, true);
            else
                combinedHeatingInfo.inner_exchanger.Kcoefficient = CalcKcoeff(combinedHeatingInfo.Capacity, RECOVERY_WATER_DT, RECOVERY_WATER_OUT - RECOVERY_WATER_DT / 2, RecoveryNominalData.Curv.C[1 , 2,9]);

            combinedHeatingInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
            combinedHeatingInfo.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);

            // The fifth input is null. IsPolyvalent and SkipStatusOnErrors must be set before Run,
            // which writes its results into DS; its messages are then appended to DS.Messages.
            userMode = new WaterToWater(coolingInfo, auxUserMode, heatingInfo, combinedHeatingInfo, null, nominalVolt, unitVolt, DS.CalculationRule);
            userMode.IsPolyvalent = true;
            userMode.SkipStatusOnErrors = SkipStatusOnErrors;
            userMode.Run(DS);
            DS.Messages.AddRange(userMode.Messages);
        }

        /// <summary>
        /// Returns ten polynomial coefficients for the requested quantity, each divided by 1000, so
        /// 912.188… becomes 0.912188…. A type with no case here yields ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] coef = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    coef = new double[10] { 912.188335640776, 23.3026293684721, 1.83167008741636, -0.330512770678087, 0.502313089201187, -0.157895815291506, 0.00840989718617365, 0.0058513888190718, -0.00938046450170171, 0.000341769210586659 };
                    break;

                case ePolyType.CoolingAbsorbed:
                    coef = new double[10] { 748.431247912755, 5.51603151031039, -12.442343361343, -0.120386525832451, -0.0819142248452866, 0.714766968695927, 0.00265474996750735, 0.00264014101233988, -0.000357661734251239, -0.00474762762312212 };
                    break;

                case ePolyType.HeatingCapacity:
                    coef = new double[10] { 1055.39966158383, 25.8136881180382, -9.02714748287539, -0.130549999499657, 0.184752304550052, 0.194906108096504, 0.0101363051868622, 0.000525613189992089, -0.00503174455568473, -0.00219039394252614 };
                    break;

                case ePolyType.HeatingAbsorbed:
                    coef = new double[10] { 633.378903375255, 4.41109526920227, -11.086683513826, -0.0971118273083447, -0.0593277934383374, 0.612641282828715, 0.00213937535210776, 0.00215325943310078, -0.000402322873628596, -0.00408599443292531 };
                    break;

                case ePolyType.TotalRecoveryCapacity:
                    coef = new double[10] { 980.921007044699, 21.4606005004841, -3.93832360701694, -0.257728386415022, 0.405396741538539, 0.0594216734137948, 0.00647855081324754, 0.00502507916333484, -0.00797019586141196, -0.000983766646849342 };
                    break;

                case ePolyType.TotalRecoveryAbsorbed:
                    coef = new double[10] { 332.43327835958, 4.46283839223133, 13.6797170022118, -0.0885356514450026, -0.0618761260910965, -0.0475387468874849, 0.0017264618337736, 0.00212519868887161, -0.000366589006918887, 0.00154461384402806 };
                    break;
            }

            // The scaling runs for every case, including the all-zero fallback, which stays zero.
            for (int i = 0; i <= 9; i++)
                coef[i] /= 1000;

            return coef;
        }

        /// <summary>
        /// Every mode gets the same five-point standard envelope; operationMode only labels the
        /// entry added to the list.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Envelope> lstEnvelopes = new List<Envelope>();
            Envelope env = new Envelope();
            env.Add(4, 55);
            env.Add(18, 55);
            env.Add(18, 30);
            env.Add(13, 25);
            env.Add(4, 25);
            env.Type = Envelope.EnvelopeType.Standard;
            // The list always holds exactly one envelope.
            lstEnvelopes.Add(env, operationMode);
            return lstEnvelopes;
        }

        /// <summary>
        /// Selects the coefficient table in GetKcoeff; it is not used outside this class.
        /// </summary>
        private enum poliMode
        {
            Cooling,
            Heating,
            Recovery,
            CombinedRecovery,
        }

        /// <summary>
        /// Returns one coefficient per unit size from a 13-entry table chosen by mode and side.
        /// unitConfig.SizeIndex must be within 0 to 12. Every poliMode value has a case on both
        /// sides, so k is set before it is indexed.
        /// </summary>
        private double GetKcoeff(poliMode mode, bool isUserSide)
        {
            double[] k = null;
            // A double pump on either circuit switches both sides to the first set of tables. The
            // source-side tables in the two sets differ only for CombinedRecovery.
            if (isDoubleUserPump | isDoubleRecPump)
            {
                if (isUserSide)
                    switch (mode)
                    {

                        case poliMode.Cooling:
                            k = new double[13] { 1.23951154165823e-07, 1.19656335663079e-07, 9.99583745065587e-08, 9.62666528982232e-08, 7.12048024128908e-08, 6.66566431098916e-08, 3.41165735903204e-08, 3.24905949945202e-08, 2.15013480361002e-08, 2.03493875536745e-08, 1.93252635648559e-08, 1.83748845448087e-08, 1.7822158762794e-08 };
                            break;
                        case poliMode.Heating:
                            k = new double[13] { 1.29417914437053e-07, 1.27374045907315e-07, 1.08770400623054e-07, 1.06955961512556e-07, 8.67320703764083e-08, 8.25126622025315e-08, 3.33685031626538e-08, 3.1796692833676e-08, 1.98150282069519e-08, 2.01930375628449e-08, 1.92755775982086e-08, 1.89948928603592e-08, 1.82396228195702e-08 };
                            break;
                        case poliMode.Recovery:
                            k = new double[13] { 1.09984612645438e-07, 1.08255920651034e-07, 9.03506113418897e-08, 8.884425340774e-08, 6.93500499937473e-08, 6.53316811181982e-08, 3.19198708260769e-08, 3.04452287339451e-08, 1.94275299914801e-08, 1.94813379976431e-08, 1.86262093270171e-08, 1.83894648100039e-08, 1.76569390313344e-08 };
                            break;
                        case poliMode.CombinedRecovery:
                            k = new double[13] { 1.18756677432142e-07, 1.1680748966566e-07, 9.71275639990112e-08, 9.41383982721553e-08, 7.37138889261878e-08, 6.74185291045894e-08, 3.3949817797059e-08, 3.23344364556284e-08, 2.00746949093337e-08, 2.03115872476651e-08, 2.02501171134996e-08, 1.91169568581066e-08, 1.82529177958914e-08 };
                            break;
                    }
                else
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            k = new double[13] { 1.04293705167413e-07, 1.01100303025928e-07, 8.40686417926955e-08, 8.13812020966985e-08, 6.86707018425877e-08, 6.4783677498904e-08, 2.61876501453942e-08, 2.57059606785025e-08, 1.75945107498144e-08, 1.67784600048337e-08, 1.59179456932788e-08, 1.52479629108094e-08, 1.4636572697693e-08 };
                            break;
                        case poliMode.Heating:
                            k = new double[13] { 8.26473574517936e-08, 8.13653848364842e-08, 6.38404852622497e-08, 6.25983522492192e-08, 5.32179267769127e-08, 4.93305229625075e-08, 2.38059344739591e-08, 2.34450611624249e-08, 1.52903502046423e-08, 1.58192508939983e-08, 1.5021400960854e-08, 1.48417982988329e-08, 1.414951863926e-08 };
                            break;
                        case poliMode.Recovery:
                            k = new double[13] { 8.35597421689677e-08, 8.20771524020338e-08, 6.44019281593295e-08, 6.30442186441275e-08, 5.37307792970044e-08, 4.96071418012356e-08, 2.4011417187674e-08, 2.3617789154846e-08, 1.57873319179042e-08, 1.59227258567998e-08, 1.5112412562775e-08, 1.49169940392362e-08, 1.42058851249328e-08 };
                            break;
                        case poliMode.CombinedRecovery:
                            k = new double[13] { 1.30854542811176e-07, 1.28191453078076e-07, 1.05222413928527e-07, 1.0038862491506e-07, 7.81669802383527e-08, 7.03364208221177e-08, 3.54444269848348e-08, 3.37183445897025e-08, 2.07914558883463e-08, 2.11130805247783e-08, 2.11517081115304e-08, 1.96671214863337e-08, 1.86847501455601e-08 };
                            break;
                    }
            }
            else
            {
                if (isUserSide)
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            k = new double[13] { 1.02586038826764e-07, 9.8634787554484e-08, 7.79934396760178e-08, 7.46603627205071e-08, 6.0046743001468e-08, 5.53848797158938e-08, 2.85657894632689e-08, 2.79085493134981e-08, 1.91100853688154e-08, 1.8035818596411e-08, 1.6986091507872e-08, 1.61127413902382e-08, 1.54454090857586e-08 };
                            break;
                        case poliMode.Heating:
                            k = new double[13] { 1.08640405797807e-07, 1.06545440554826e-07, 8.74767041384589e-08, 8.56169040501983e-08, 7.52401984725266e-08, 7.0915305094303e-08, 2.76841550176536e-08, 2.71005425932858e-08, 1.75391816295326e-08, 1.78230530064276e-08, 1.68826565426754e-08, 1.65949546863797e-08, 1.57668170218721e-08 };
                            break;
                        case poliMode.Recovery:
                            k = new double[13] { 8.63770727165607e-08, 8.46483807221569e-08, 6.67430714130129e-08, 6.52367134788631e-08, 5.58460784508044e-08, 5.18277095752553e-08, 2.55012954161988e-08, 2.50290856780518e-08, 1.66528373749191e-08, 1.66550242993096e-08, 1.57998956286836e-08, 1.55631511116703e-08, 1.47775501783899e-08 };
                            break;
                        case poliMode.CombinedRecovery:
                            k = new double[13] { 9.36049728747375e-08, 9.16489781661605e-08, 7.19782157032324e-08, 6.93464309624694e-08, 5.94714321071679e-08, 5.35735232374858e-08, 2.71850186696609e-08, 2.66253177374089e-08, 1.72325755499593e-08, 1.73878271030176e-08, 1.71948244716827e-08, 1.61924046582676e-08, 1.52871930128448e-08 };
                            break;
                    }
                else
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            k = new double[13] { 1.04293705167413e-07, 1.01100303025928e-07, 8.40686417926955e-08, 8.13812020966985e-08, 6.86707018425877e-08, 6.4783677498904e-08, 2.61876501453942e-08, 2.57059606785025e-08, 1.75945107498144e-08, 1.67784600048337e-08, 1.59179456932788e-08, 1.52479629108094e-08, 1.4636572697693e-08 };
                            break;
                        case poliMode.Heating:
                            k = new double[13] { 8.26473574517936e-08, 8.13653848364842e-08, 6.38404852622497e-08, 6.25983522492192e-08, 5.32179267769127e-08, 4.93305229625075e-08, 2.38059344739591e-08, 2.34450611624249e-08, 1.52903502046423e-08, 1.58192508939983e-08, 1.5021400960854e-08, 1.48417982988329e-08, 1.414951863926e-08 };
                            break;
                        case poliMode.Recovery:
                            k = new double[13] { 8.35597421689677e-08, 8.20771524020338e-08, 6.44019281593295e-08, 6.30442186441275e-08, 5.37307792970044e-08, 4.96071418012356e-08, 2.4011417187674e-08, 2.3617789154846e-08, 1.57873319179042e-08, 1.59227258567998e-08, 1.5112412562775e-08, 1.49169940392362e-08, 1.42058851249328e-08 };
                            break;
                        case poliMode.CombinedRecovery:
                            k = new double[13] { 1.0919825200107e-07, 1.06468585024644e-07, 8.29253198963558e-08, 7.84344463447312e-08, 6.62068437623525e-08, 5.86818955332846e-08, 2.9811976935389e-08, 2.90702356432129e-08, 1.85400200029618e-08, 1.87660970424093e-08, 1.86390686492958e-08, 1.72839890280036e-08, 1.62230725310118e-08 };
                            break;
                    }
            }
            return k[unitConfig.SizeIndex];
        }

        /// <summary>
        /// Loads the user and recovery pump lists, copies one of them into heating, adds the pump
        /// currents to the electrical totals and sets the double-pump flags. It is called only on
        /// the new-code path, right after LoadOldValues.
        /// </summary>
        private void loadPlumbingData()
        {
            // When both pump options are "°", nothing here runs: the pump lists, electrical values
            // and double-pump flags are left as they are.
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_rec", "°"))
                return;

            DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Recovery.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_rec"), unitVolt);
            // Heating starts from the user pumps for plant_type "2" and from the recovery pumps
            // otherwise; calcWorkingModes later rearranges them again.
            if (unitConfig.IsValue("plant_type", "2"))
            {
                DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            }
            else
            {
                DS.Results.Heating.InnerPumps = DS.Results.Recovery.InnerPumps.DeepCopy();
            }

            // Each pump's maximum input current is added only to totals that are already positive.
            // For example, FLA 50 with two 3.2 A pumps becomes 56.4, while an FLA of 0 stays 0.
            foreach (pumpData singlePump in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += singlePump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += singlePump.MaximumInputCurrent;
                }
            }
            foreach (pumpData singlePump in DS.Results.Recovery.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += singlePump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += singlePump.MaximumInputCurrent;
                }
            }

            isDoubleUserPump = false;
            isDoubleRecPump = false;

            // Plumbing "N" or "P" marks double user pumps, and rec_plumbing "V" or "Z" marks
            // double recovery pumps; the flags are cleared first so each load sets them anew.
            if (unitConfig.IsValue("plumbing", "N") | unitConfig.IsValue("plumbing", "P"))
            {
                isDoubleUserPump = true;
            }

            if (unitConfig.IsValue("rec_plumbing", "V") | unitConfig.IsValue("rec_plumbing", "Z"))
                isDoubleRecPump = true;

            // If no pumps are present after loading, a non-clearable PumpMissedMatch message is
            // added; no other step here follows it.
            if (!DS.Results.hasPumps())
            {
                DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
                return;
            }
        }

        #endregion "PRIVATVE METHODS"
    }
}
