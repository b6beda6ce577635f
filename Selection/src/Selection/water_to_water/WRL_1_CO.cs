/*
 * Runs selections for one water-to-water heat pump family that works in cooling, in heating by
 * reversing the water side, and optionally with partial heat recovery. One of the two Init
 * overloads must run first; Setup then fills the temperature limits and the thermostatic valve
 * list that the later methods read. GetUnitData loads the unit data once for each commercial code
 * and caches that code in oldComCode, keeps pump lists and valve data in the shared DS, and then
 * runs calcWorkingModes. That method builds the cooling, heating and recovery inputs from fixed
 * limits, polynomial tables and envelope polygons. UpdateOptions, GetEnvelopes and
 * GetAvailableUnits use the same limits and envelopes to limit user input and filter the sizes
 * offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using zentaVio;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.water_to_water
{
    class WRL_1_CO : _Base
    {
        /// <summary>
        /// Cache key for GetUnitData: it holds the commercial code whose data is now in DS. It is
        /// cleared while a new code loads, so a load that fails part way is run again on the next
        /// call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Database search version read from the engine. Curve reads, old-value loading and
        /// envelope data all use it.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Supply voltage of the unit as built. Pump lists and the WaterToWater calculation use it;
        /// nominalVolt keeps the rating voltage it is compared against.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        private bool highHeadUserPump;
        private bool highHeadGeoPump;
        /// <summary>
        /// Flow coefficient of the modulating valve, read once per commercial code from curve set
        /// "3". calc_ModValveDrops divides by it.
        /// </summary>
        private double kvs;
        /// <summary>
        /// Valve registry keyed by the "application" option. A missing key makes Find return null,
        /// and loadEnvelopes then keeps the whole polygon.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();


        #region INTERFACE IMPLEMENTATION

        /// <summary>
        /// Creates a private engine for the code. With isEngineLinked false, the engine takes the
        /// commercial code again before each public call that needs it.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "WRL_1";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches. The other Init overload maps
            // this flag back to the selection type.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller. Because isEngineLinked is true, later calls never
        /// overwrite its commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "WRL_1";
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Writes the fixed temperature and DT limits and registers the two thermostatic valves.
        /// Both Init overloads call it, and the other methods assume it has run.
        /// </summary>
        private void Setup()
        {
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 22;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            // A geo pump set to "V" swaps the geo-side DT range for this wider one, from 10 to 22
            // with a default of 22, in both UpdateCoolGeoTwin and calcWorkingModes.
            PVALVE_WATER_DT_MIN = 10;
            PVALVE_WATER_DT_MAX = 22;
            PVALVE_WATER_DT = 22;

            // Heating reverses the water circuits, so the heating geo limits copy the cooling user
            // limits and the heating user limits copy the cooling geo limits. The defaults are the
            // only values set separately.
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

            RECOVERY_WATER_OUT_MIN = 25;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 5;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;

            // The "°" and "Y" applications get a valve. Their slicers and envelope index cut the
            // cooling user outlet range in loadEnvelopes and UpdateCoolUsrTwout.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Returns true only when DS holds no error messages at the end. The expensive load runs
        /// only when the commercial code differs from oldComCode. Otherwise the cached data is
        /// reused and only the working values are refreshed.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            Generic.ISDIAGRAMS C;

            // Same code as last time: skips the reload and keeps the pump lists already chosen.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // commercial code NOT changed.
                if (CalculateToo)
                {
                    // clears the current values and updates WP and flows values; stops if any error is prompted
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Messages raised while copying stop the calculation, and they are passed back
                    // to the caller on unitDS.
                    if (DS.Messages.Count > 0) { unitDS.Messages = DS.Messages; return false; }
                }
            }
            else
            {
                // commercial code changed.
                DS = unitDS; // sets a new local DS that will be used to housekeep unitDS

                // This is stored only after the steps below, so a code that returns early is loaded
                // again on the next call.
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;

                // A code the engine cannot parse ends the call here. oldComCode is still empty, so
                // the next call tries the load again.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                unitVersion = unitConfig.ReadDbSearchVersion();

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out C, "3");
                // Reads the modulating valve coefficient from curve set "3". The same coefficient
                // is used for every later calculation with this code.
                kvs = C.Curv.C[1, 2, 1];

                // Power supply mapping: "4" means a 230 V unit rated at 400 V, "M" means 230 V for
                // both, and any other key means 400 V for both. loadPolyData also uses "M" to pick
                // separate coefficient sets.
                switch (unitConfig.GetKey("power_supply"))
                {
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "M":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                }
                if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    // This message is not clearable. The code is not cached yet, so the next call
                    // loads it again.
                    DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                // Gives "WRL_Small.jpg", or "WRL_Small_SP.jpg" when the technical space dimensions
                // are not empty.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Has to run after LoadOldValues: it adds pump currents to the FLA/LRA just
                // loaded. Because the code is cached right after, those currents are added once
                // per load.
                loadPlumbingData();
                oldComCode = unitDS.CommercialCode;
            }

            // CALCULATIONS
            if (CalculateToo)
            {
                // Checking min inlet temp for rated conditions on RECOVERY mode
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Heat recovery "D" with application "Y" or "Z" needs a recovery inlet of at
                    // least 35. For example, 34 adds an error to unitDS and returns before DS is
                    // copied back, while 35 passes and only adds a note.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                            DS.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                // Calculates all workingmodes
                calcWorkingModes();
            }
            // EN14511:2013?
            if (DS.CalculationRule == CalculationRules.EN14511_2013)
            {
                // Picks the ESEER from curve set "1" by pump head. Two high-head pumps use index
                // 4, exactly one uses index 3, pumps with no high head use index 2, and no pumps
                // uses index 1.
                Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out C, "1");
                DS.GeneralData.Cooling.ESEER = 0;
                if (DS.Results.hasPumps())
                {
                    if (highHeadGeoPump & highHeadUserPump) DS.GeneralData.Cooling.ESEER = C.Curv.C[1, 2, 4];
                    else if (highHeadGeoPump && !highHeadUserPump || !highHeadGeoPump && highHeadUserPump) DS.GeneralData.Cooling.ESEER = C.Curv.C[1, 2, 3];
                    else DS.GeneralData.Cooling.ESEER = C.Curv.C[1, 2, 2];
                }
                else DS.GeneralData.Cooling.ESEER = C.Curv.C[1, 2, 1];
            }
            // Copies the working structure back, so the caller sees results, pumps and messages
            // together.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// This unit has no part-load calculation.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling user outlet and index 1 is the
        /// cooling geo field. A shorter list throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateCoolGeoTwin(ctrls[1]);
        }

        /// <summary>
        /// For an unlinked engine the code is assigned first, so the local envelopes are used. A
        /// linked engine holding another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Offers at most one application for each size and soft-start pair. It picks the first
        /// application that the engine accepts and whose cooling and heating envelopes contain the
        /// reference temperatures. An empty list comes back unless both "water_chiller" and
        /// "version-standard" were searched.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var items = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("water_chiller")) return items;
            if (!searchedKeys.Contains("version-standard")) return items;

            // The chosen options are overwritten in place as the loops try each combination. The
            // item added takes its name from the state of the array at that moment.
            var structCode = unitConfig.GetChosenOptions();
            bool areEnvelopesReached = false;

            foreach (var size in unitConfig.ReadSizeList())
            {
                structCode[0] = size;
                foreach (var softSTart in unitConfig.GetKeyOptionList("soft_start"))
                {
                    structCode[unitConfig.GetKeyIndex("soft_start")] = softSTart;
                    // Resets for each soft-start option, so every soft start can add its own first
                    // matching application.
                    areEnvelopesReached = false;
                    foreach (var version in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!areEnvelopesReached)
                        {
                            structCode[unitConfig.GetKeyIndex("application")] = version;
                            List<Envelope> lstCooling, lstHeating;

                            if (unitConfig.CheckConfiguration(structCode))
                            {
                                lstCooling = loadEnvelopes(structCode[unitConfig.GetKeyIndex("size")], 
                                                           structCode[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling);
                                lstHeating = loadEnvelopes(structCode[unitConfig.GetKeyIndex("size")], 
                                                           structCode[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Heating);
                                
                                // The reference cooling user outlet is tested against the x range
                                // of the cooling envelope. The reference heating outer outlet is
                                // tested against the y range of the heating envelope.
                                bool isInsideCoolingEnvelope = lstCooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                                bool isInsideHeatingEnvelope = lstHeating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature);
                                
                                if (isInsideCoolingEnvelope && isInsideHeatingEnvelope)
                                {
                                    items.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", structCode.ToArray())));
                                    areEnvelopesReached = true;
                                }
                            }
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// DS length B is compared against a limit given in metres or feet. For example, maxLength
        /// 3 allows 3000 in metric and 914.4 (3 × 304.8) otherwise. A length of 0 is taken as
        /// unknown and never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.B;
            if (length != 0)
            {
                if (MySession.Current.AppSystem.IsMetricLength()) return (length > maxLength * 1000);
                return (length > maxLength * 304.8);
            }
            return false;
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until a unit has been loaded and an engine exists.
            if (DS == null || unitConfig == null) return null;
            // A pump set to "°" is passed as a null pump key, and the document then has no pump
            // for that side. Pump counts and expansion data come from the cooling results.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
                                                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                DS.GeneralData.OuterExchanger.Connections(),
                                                DS.GeneralData.InnerExchanger.Connections(),
                                                unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo", DS.Results.Cooling.OuterPumps.Count, DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0,
                                                unitConfig.IsValue("pump_user", "°") ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count, DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                                                mSystem_converter);
        }

        /// <summary>
        /// Returns an empty list before any unit is loaded. It adds only the warning for the same
        /// recovery/application pairing that GetUnitData checks for inlet temperature.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<PageDocument.Document.baseElement>();
            if (DS == null) return notes;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        notes.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
            }
            return notes;
        }

        #endregion

        #region PRIVATE CUSTOM METHODS
        /// <summary>
        /// Sets the limits on the cooling user outlet box and resets a value outside them to the
        /// default of 7. Values are rounded to 5 decimals before the check, so tiny float noise at
        /// a limit is not rejected.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            //  COOLING: (TUSR) -8 / 18 °C
            double minValue = COOLING_USR_WATER_OUT_MIN;
            double maxValue = COOLING_USR_WATER_OUT_MAX;
            double curValue = COOLING_USR_WATER_OUT;
            double newValue = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "Y"))
            {
                // Application "Y" takes its maximum from the first slicer of its valve, the same
                // cut loadEnvelopes makes in the envelope.
                maxValue = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            if (unitConfig.IsValue("application", "°") || unitConfig.IsValue("heat_recovery", "D"))
            {
                // Raises the minimum to 4 for application "°" or recovery "D". For example, an
                // input of 2 is then reset to 7.
                minValue = 4;
            }
            if (newValue < minValue || newValue > maxValue) tbox.value = curValue;
            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// The box is bounded by geo outlet limits minus the DT range. Normally that gives 25−22=3
        /// to 55−3=52. With the "V" pump it gives 25−22=3 to 55−10=45.
        /// </summary>
        private void UpdateCoolGeoTwin(control_item tbox)
        {
            double minValue = COOLING_GEO_WATER_DT_MIN;
            double maxValue = COOLING_GEO_WATER_DT_MAX;
            double curValue = COOLING_GEO_WATER_DT;
            double newValue = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("pump_geo", "V"))
            {
                minValue = PVALVE_WATER_DT_MIN;
                maxValue = PVALVE_WATER_DT_MAX;
                curValue = PVALVE_WATER_DT;
            }
            tbox.minimum_value = COOLING_GEO_WATER_OUT_MIN - maxValue;
            tbox.maximum_value = COOLING_GEO_WATER_OUT_MAX - minValue;

            // The check runs against the limits just set, and a reject falls back to the default
            // outlet less the default DT of the active mode.
            if (newValue < (double)tbox.minimum_value || newValue > (double)tbox.maximum_value) tbox.value = COOLING_GEO_WATER_OUT - curValue;
        }

        /// <summary>
        /// Builds the inputs for cooling, heating and recovery from the limits, DS exchanger data,
        /// polynomials and envelopes, then runs the shared WaterToWater calculation on DS. Modes
        /// marked not to do are passed as empty UnitInfo objects.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater obj;
            WaterToWater.UnitInfo uCool = new WaterToWater.UnitInfo(),
                                  uHeat = new WaterToWater.UnitInfo(),
                                  uRcov = new WaterToWater.UnitInfo();

            #region I_WORKING_MODE (COOLING)
            uCool.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            // P-Valve exception
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                // A "V" geo pump means the modulating valve, which needs the wider DT range here.
                // calc_ModValveDrops later adds that valve's drop.
                uCool.outer_exchanger.DT = PVALVE_WATER_DT;
                uCool.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
                uCool.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
            }
            else
            {
                uCool.outer_exchanger.DT = COOLING_GEO_WATER_DT;
                uCool.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
                uCool.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            }
            uCool.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;

            uCool.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            uCool.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            uCool.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            uCool.inner_exchanger.DT = COOLING_USR_WATER_DT;
            uCool.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            uCool.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            uCool.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;

            uCool.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            uCool.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            uCool.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            uCool.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            uCool.hasReversedPolinomial = false;

            uCool.Capacity = DS.GeneralData.Cooling.Capacity;
            uCool.Power = DS.GeneralData.Cooling.Power;
            uCool.Current = DS.GeneralData.Cooling.Current;

            // Envelopes
            uCool.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            #endregion

            #region II_WORKING_MODE (HEATING)
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of the cooling setup, so changing the heating
                // envelopes or coefficients leaves cooling unchanged.
                uHeat = uCool.DeepCopy();
                uHeat.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
                uHeat.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

                // Envelopes
                uHeat.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            }
            #endregion

            #region III_WORKING_MODE (RECOVERY)
            if (DS.Results.Recovery.ToDo)
            {
                uRcov.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                uRcov.Power = -1;
                uRcov.Capacity = DS.GeneralData.Recovery.Capacity;
                uRcov.hasReversedPolinomial = false;

                uRcov.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                uRcov.inner_exchanger.DT = RECOVERY_WATER_DT;
                uRcov.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                uRcov.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                uRcov.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;

                uRcov.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                uRcov.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            #endregion

            // The two null slots are inputs this unit does not supply.
            obj = new WaterToWater(uCool, null, uHeat, uRcov, null, nominalVolt, unitVolt, DS.CalculationRule);

            obj.IsWaterReversible = true;
            obj.SkipStatusOnErrors = SkipStatusOnErrors;
            // The raw results come first. The valve drop is added to the geo pressure drop before
            // ApplyCalculationRules, so the rules see the full drop.
            obj.RunWithoutRules(DS);
            if (unitConfig.IsValue("pump_geo", "V"))  calc_ModValveDrops();
            obj.ApplyCalculationRules(DS);

            // Calculation messages join those already in DS. GetUnitData then checks all of them
            // together for errors.
            DS.Messages.AddRange(obj.Messages);
        }

        /// <summary>
        /// Uses the valve relation ΔP = (Q/Kvs)² × 100 with the flow divided by 1000. For example,
        /// a flow of 5000 with kvs 10 gives (5/10)² × 100 = 25, added to the cooling geo pressure
        /// drop.
        /// </summary>
        private void calc_ModValveDrops()
        {
            double modValveDrop = Math.Pow((DS.Results.Cooling.OuterExchanger.Flow / 1000) / kvs, 2) * 100;
            if (modValveDrop < 0) DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PressureDrops });
            DS.Results.Cooling.OuterExchanger.PressureDrops += modValveDrop;
        }

        /// <summary>
        /// Returns the 10 polynomial coefficients for the current size and power supply. A
        /// polynomial type not listed here returns ten zeros.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] value = new double[10];
            switch (unitType)
            {
                #region CoolingCapacity
                case Generic.ePolyType.CoolingCapacity:
                    switch (unitConfig.GetKey("size"))
                    {
                        #region WRL3 026
                        case "026":
                            // Sizes 026, 031 and 041 have separate single-phase ("M") coefficient
                            // sets. The other sizes use one set for all supplies.
                            if (unitConfig.IsValue("power_supply", "M"))
                                value = new double[] { 1.06898874376707, 0.0383946983972162, -0.0084099079694498, 0.000382782834702502, -0.000209868381162522, 4.14658573663708e-05, -1.26348016646412e-05, -4.34533992437466e-06, -8.97786241179653e-07, -8.90100437737053e-07 };
                            else
                                value = new double[] { 1.02662579095988, 0.0403156936978971, -0.00518272023592883, 0.000165114705688295, -0.000241109256014465, -4.71825961295331e-05, -7.62559083848281e-06, -1.38955374462847e-06, -9.51683974869405e-07, -9.013010974807e-08 };
                            break;
                        #endregion
                        #region WRL3 031
                        case "031":
                            if (unitConfig.IsValue("power_supply", "M"))
                                value = new double[] { 1.04162944542392, 0.0356319991833798, -0.00370796350107294, 0.00013854401836364, -0.000105338271374651, -0.000112663556358715, -5.27896808298026e-06, -3.15028306924641e-06, -2.17387917243236e-06, 4.62814034573698e-07 };
                            else
                                value = new double[] { 1.24898722031707, 0.039483165369384, -0.0166663366807515, -9.24535712336472e-05, -0.000364107653116494, 0.000206234889410386, -2.73193736106737e-06, -3.96221038310842e-06, 2.11545647852555e-06, -2.54778837851084e-06 };
                            break;
                        #endregion
                        #region WRL3 041
                        case "041":
                            if (unitConfig.IsValue("power_supply", "M"))
                                value = new double[] { 1.74372437036613, 0.0421064653023046, -0.0557048857216165, 0.000136319146232527, -0.000286015732920264, 0.00115961209007255, -1.276997594152e-05, 2.56893909678852e-06, -1.25073596716593e-06, -1.00594905089235e-05 };
                            else
                                value = new double[] { 1.18746063279152, 0.048957240273994, -0.0115648617663241, 0.000344251334217266, -0.000567270784957416, -2.356237523361e-05, -1.41763075373045e-05, -1.14698559686941e-06, 1.37724215454093e-06, 5.23850372966572e-07 };
                            break;
                        #endregion
                        #region WRL2 051
                        case "051":
                            value = new double[] { 0.656672506971273, 0.0618762312386638, 0.0207450569611231, 0.000390451475491668, -0.000853275558881199, -0.000726503153079619, -2.40735642215832e-05, -3.79891320678149e-06, 3.14814344363603e-06, 5.82605665802236e-06 };
                            break;
                        #endregion
                        #region WRL2 071
                        case "071":
                            value = new double[] { 0.940017744434556, 0.0504889885992427, 0.00543857941794796, 0.000238473458742334, -0.000597225325080297, -0.000403354600934952, -1.43034537347832e-05, -1.111670888916e-06, 1.44727518695134e-06, 3.3310714846568e-06 };
                            break;
                        #endregion
                        #region WRL2 081
                        case "081":
                            value = new double[] { 0.843097727986203, 0.0396821490935805, 0.0151934005491019, 0.000292466576701688, -0.000202792486547355, -0.000674768340434017, -1.61306631803604e-05, -9.48028042641571e-08, -2.09751491274224e-06, 5.54012430749348e-06 };
                            break;
                        #endregion
                        #region WRL2 101
                        case "101":
                            value = new double[] { 0.656672506971273, 0.0618762312386638, 0.0207450569611231, 0.000390451475491668, -0.000853275558881199, -0.000726503153079619, -2.40735642215832e-05, -3.79891320678149e-06, 3.14814344363603e-06, 5.82605665802236e-06 };
                            break;
                        #endregion
                        #region WRL2 141
                        case "141":
                            value = new double[] { 0.940017744434556, 0.0504889885992427, 0.00543857941794796, 0.000238473458742334, -0.000597225325080297, -0.000403354600934952, -1.43034537347832e-05, -1.111670888916e-06, 1.44727518695134e-06, 3.3310714846568e-06 };
                            break;
                        #endregion
                        // Any size not listed, such as an empty key, uses the same coefficients as
                        // "081".
                        default:
                            value = new double[] { 0.843097727986203, 0.0396821490935805, 0.0151934005491019, 0.000292466576701688, -0.000202792486547355, -0.000674768340434017, -1.61306631803604e-05, -9.48028042641571e-08, -2.09751491274224e-06, 5.54012430749348e-06 };
                            break;
                    }
                    break;
                #endregion
                #region CoolingAbsorbed
                case Generic.ePolyType.CoolingAbsorbed:
                    switch (unitConfig.GetKey("size"))
                    {
                        #region WRL3 026
                        case "026":
                            if (unitConfig.IsValue("power_supply", "M"))
                                value = new double[] { 0.467517551635921, -0.00158043450183768, 0.00814300027628557, -3.69794916401952e-05, 1.66714180734057e-05, 0.000131184562874883, 1.61616803552335e-07, 4.40497669348144e-06, -2.14910138659807e-06, 2.50410693360414e-06 };
                            else
                                value = new double[] { 0.374790023313063, -0.00251848299745658, 0.0136795022627334, -0.000198269648107929, 8.54569821455594e-05, 7.12185801771742e-06, -3.75778211291088e-07, 8.26983228192668e-06, -4.18375756849964e-06, 3.90548837414493e-06 };
                            break;
                        #endregion
                        #region WRL3 031
                        case "031":
                            if (unitConfig.IsValue("power_supply", "M"))
                                value = new double[] { 0.466542866417903, -0.00169430223420534, 0.00685157006171938, -5.40902707216503e-05, 2.46669119756528e-05, 0.000168042082616738, 1.71290924330589e-06, 3.51095576096383e-06, -2.160932625763e-06, 2.54066296571686e-06 };
                            else
                                value = new double[] { 0.429140906149017, -0.00717830843529087, 0.0109731119447137, -5.67913023016252e-05, 0.000304472377083583, 4.59679753929828e-05, 5.70606419331999e-07, 5.88056222786139e-06, -6.50792219489645e-06, 3.61464359654153e-06 };
                            break;
                        #endregion
                        #region WRL3 041
                        case "041":
                            if (unitConfig.IsValue("power_supply", "M"))
                                value = new double[] { 0.664737757434618, -0.000824993380370724, -0.00213809285462034, -0.00016787780689309, 7.32088254168662e-05, 0.000324635192364994, -1.51800701677549e-07, 4.11009994937053e-06, -1.14370815389085e-06, 2.43014953332833e-07 };
                            else
                                value = new double[] { 0.677811991789758, 0.00301780508067406, -0.00296296606938914, -0.000240032086183869, -0.000125610799203143, 0.000353995926058089, -1.52293922992514e-07, 6.52571429435515e-06, 1.18652515516858e-06, -1.88584585710721e-07 };
                            break;
                        #endregion
                        #region WRL2 051
                        case "051":
                            value = new double[] { 1.07213942907546, 0.000827618926202335, -0.028135413925832, -0.000339026197629915, -0.000612424822354505, 0.000925022860937303, 4.35466238481082e-06, 1.2405674056721e-05, 1.02907951701248e-05, -3.99128382034904e-06 };
                            break;
                        #endregion
                        #region WRL2 071
                        case "071":
                            value = new double[] { 1.03684396429943, 0.00246605299027175, -0.0297451631087299, -0.000116639524261291, -6.31923688556235e-05, 0.000984087645387602, -1.40342983787118e-06, 4.33158312060629e-06, 4.15080622308605e-07, -4.88019876809562e-06 };
                            break;
                        #endregion
                        #region WRL2 081
                        case "081":
                            value = new double[] { 1.24355795201008, 0.000547883821915564, -0.0430811023849553, -4.77359935536584e-05, 4.87496539010825e-07, 0.00125239374664491, 1.63087078337538e-07, 2.25363720367568e-06, -3.5047062853472e-07, -6.38314014065029e-06 };
                            break;
                        #endregion
                        #region WRL2 101
                        case "101":
                            value = new double[] { 1.07213942907546, 0.000827618926202335, -0.028135413925832, -0.000339026197629915, -0.000612424822354505, 0.000925022860937303, 4.35466238481082e-06, 1.2405674056721e-05, 1.02907951701248e-05, -3.99128382034904e-06 };
                            break;
                        #endregion
                        #region WRL2 141
                        case "141":
                            value = new double[] { 1.03684396429943, 0.00246605299027175, -0.0297451631087299, -0.000116639524261291, -6.31923688556235e-05, 0.000984087645387602, -1.40342983787118e-06, 4.33158312060629e-06, 4.15080622308605e-07, -4.88019876809562e-06 };
                            break;
                        #endregion
                        // Any size not listed uses the same coefficients as "081".
                        default:
                            value = new double[] { 1.24355795201008, 0.000547883821915564, -0.0430811023849553, -4.77359935536584e-05, 4.87496539010825e-07, 0.00125239374664491, 1.63087078337538e-07, 2.25363720367568e-06, -3.5047062853472e-07, -6.38314014065029e-06 };
                            break;
                    }
                    break;
                #endregion
                #region PartialRecoveryCapacity
                case Generic.ePolyType.PartialRecoveryCapacity:
                    // Recovery uses one table for all sizes, scaled down by 1000 below. For
                    // example, the first term 2196.55… becomes 2.19655….
                    value = new double[] { 2196.55421971088, -54.8200892130017, 30.1286218408621, 0.441113926812098, 0.540306121492510, -0.933106575973206, -0.00192901220963573, -0.00382653060181488, -0.00653061224466609, 0.0130864197530780 };

                    for (int i = 0; i <= 9; i++) value[i] = value[i] / 1000;
                    break;
                #endregion
            }
            return value;
        }

        private void loadPlumbingData()
        {
            // preliminary check
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", new[] { "°", "V" })) return;

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_geo"), unitVolt);

            // Heating gets deep copies, so work on one mode's pumps does not change the other's.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // adds the pumps' current to the unit FLA/LRA
            foreach (var item in DS.Results.Cooling.InnerPumps)
            {
                // Pump current is added only when a value was loaded; a zero FLA or LRA stays
                // zero. Every pump's maximum input current is added to both FLA and LRA.
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }
            foreach (var item in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }
            highHeadGeoPump = false;
            highHeadUserPump = false;

            // High-head flags: user pump "N", and geo pump "U" or "I". GetUnitData uses them to
            // pick the ESEER curve.
            if (unitConfig.GetKey("pump_user") == "N")
                highHeadUserPump = true;

            if (unitConfig.GetKey("pump_geo") == "U" || unitConfig.GetKey("pump_geo") == "I") highHeadGeoPump = true;

            // With pumps present, the empty weight is set to zero. When none were found for the
            // configured keys, a non-clearable mismatch message is added, and GetUnitData then
            // reports an error.
            if (DS.Results.hasPumps()) DS.GeneralData.Weight_empty = 0;
            if (!DS.Results.hasPumps()) DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the size and application currently set in the engine.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// Builds the envelope list for one mode. The same polygon is used for every size, and only
        /// the valve for unitVersion changes it.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            var environments = new List<Envelope>();
            Envelope explicitEnvelope;
            ThermostaticValve tValve = tValves.Find(unitVersion);

            explicitEnvelope = new Envelope();
            // One polygon with x = user outlet (-8..18) and y = geo outlet (25..55). The valve's
            // slicers and envelope index then narrow it, so the usable area depends on the
            // application; one with no registered valve (e.g. "Z") keeps the whole polygon.
            explicitEnvelope.Add(-8, 25);
            explicitEnvelope.Add(-8, 44);
            explicitEnvelope.Add(4, 55);
            explicitEnvelope.Add(18, 55);
            explicitEnvelope.Add(18, 31);
            explicitEnvelope.Add(10, 25);
            explicitEnvelope.Type = Envelope.EnvelopeType.Standard;
            if (tValve != null) explicitEnvelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
            // Adds the envelope tagged with the operation mode. GetAvailableUnits and the
            // calculation read it through IsInRange checks.
            environments.Add(explicitEnvelope, operationMode);
            return environments;
        }
        #endregion
    }
}
