/*
 * Selects and calculates a water-to-water unit that can cool and heat by reversing its water
 * circuits, with optional heat recovery. Init binds a configuration engine, and Setup fills the
 * default and limit water temperatures. GetUnitData loads the unit data for a commercial code into
 * the shared DS, reusing it while the code stays the same. It then runs calcWorkingModes to
 * compute cooling, heating, recovery, energy and part-load results. GetAvailableUnits,
 * UpdateOptions and GetEnvelopes read the same engine, and IsTooLong, TechnicalDocument and
 * GetNotes read DS. Init must come first, and GetUnitData must succeed before the methods that
 * read DS.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.water_to_water
{
    class WS_2610_CO : _Base
    {
        /// <summary>
        /// Supply voltage picked from the "power_supply" key while GetUnitData loads data, and
        /// passed with nominalVolt to the WaterToWater calculation. For example, code "2" gives 230
        /// here against a nominal 400.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Commercial code whose data DS currently holds. Empty means nothing is loaded yet.
        /// GetUnitData compares against it to skip reloading.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Checking or selecting. In Checking mode the text-box limits in UpdateCondenserTwout and
        /// UpdateEvaporatorTwout are tightened from the loaded envelopes.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        /// <summary>
        /// Builds a private engine from unit_code, so isEngineLinked is false and later calls push
        /// each commercial code into the engine themselves. BindToMatches is true only for
        /// Checking.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // Replace drops every ".UE" occurrence from the code kept for database lookups, while
            // the engine on the next lines still gets unit_code unchanged.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller. The selection type is read back from
        /// BindToMatches, and isEngineLinked = true stops later methods from overwriting the
        /// engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches) ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selecting;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // GEO values drive the outer exchanger and USR values the inner one in cooling. With
            // out 35 and DT 5 the outer loop enters at 30; with out 7 and DT 5 the inner loop
            // enters at 12.
            part_load = new partLoad();
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 50;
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
            // In heating, calcWorkingModes tests the outer exchanger against the HEATING_USR
            // values and the inner against 7/3. So heating GEO ranges reuse the cooling USR
            // ranges, and heating USR ranges reuse the cooling GEO ranges; only the defaults
            // differ.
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
            // Recovery limits apply to the recovery exchanger, which calcWorkingModes sets up only
            // when recovery is requested.
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns true only when DS ends without error messages. On every return path except the
        /// two early CalculateToo failures, unitDS is left pointing at the same data as DS. With
        /// CalculateToo false, no calculation runs, and the caller only needs the loaded data, for
        /// example for envelopes.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the data already loaded: no database load, only the engine's code is
            // refreshed.
            if (oldComCode == unitDS.CommercialCode)// unit is already set
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Brings the cached DS into unitDS. If DS still holds messages afterwards,
                    // they are handed to unitDS and false is returned without recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
                // else, only envelopes are needed: go ahead
            }
            else
            {
                // DS and unitDS share the loaded data from here on. oldComCode is set only after
                // loading, so a failed load is loaded again on the next call.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // A code that the engine cannot parse stops here, before ClearData, and oldComCode
                // stays empty.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // Codes "2" and "4" give 230 V, and "5" and "9" give 500 V. Any other code gives
                // 400 V, and the nominal voltage is 400 in every case.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // When heat_recovery is "°" the fourth argument is empty, otherwise it is the
                // heat_recovery key. A failed load returns false with oldComCode still empty, so
                // the next call tries again.
                if (!DS.LoadValues(zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")), string.Empty, string.Empty, unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("refrigerant"), zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")), unitConfig.GetKey("version"),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), string.Empty, false))
                    return false;

                // The "_SP" suffix is added only when the technical space is not empty, for
                // example "WaterFrames_Big_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = String.Format("WaterFrames_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode; // mark the unit as set
            }

            if (CalculateToo)
            {
                // Partial recovery ("D") on applications "Y" or "Z" needs a recovery inlet of at
                // least 35. Below that, an error message is added and the method returns before
                // calcWorkingModes. Otherwise, only a note asking to check the inlet temperature
                // is attached.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = zentaVio.Generic.eCalcWhere.Recovery, message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        DS.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                /*
				 * Calcolo vari modi operativi
				 */

                calcWorkingModes();
            }

            // Working weight is set only when the empty weight and both exchanger contents are
            // positive. Contents are truncated to int, so 500 + 12.7 + 8.9 gives 520.
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0.0 && DS.GeneralData.InnerExchanger.Content > 0.0)
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;

            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the engine's "model" key as the first search key and a fixed "°" as the second.
        /// An empty pair comes back before Init or when a non-linked engine cannot parse the given
        /// code. A non-linked engine keeps the new code afterwards.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string version = unitConfig.GetKey("model");
            string order = "°";
            return Tuple.Create(version, order);
        }

        /// <summary>
        /// Expects at least four controls, in this order: condenser inlet, condenser outlet,
        /// evaporator inlet, evaporator outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCondenserTwout(ctrls[0], ctrls[1]);
            UpdateEvaporatorTwout(ctrls[2], ctrls[3]);
        }

        /// <summary>
        /// Envelopes come from the engine's current size and application only when the engine holds
        /// the requested code. Otherwise the base class handles the request.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists the units of this family whose sizes fall in the asked capacity ranges and whose
        /// envelopes cover the reference outlet temperatures. Each pair is the unit code and the
        /// unit name followed by the joined option codes. The list is empty when "water_chiller" or
        /// both version keys are missing, or when no size is found.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> versions = new List<string>();
            Tuple<int, int> coolingCapacityRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingCapacityRange = new Tuple<int, int>(0, 0);

            /*
			 * Controllo quali sono le chiavi di ricerca presenti
			 */

            if (!searchedKeys.Contains("water_chiller"))
                return availableUnits;

            // Standard versions map to "°" and low-noise versions to "L".
            if (searchedKeys.Contains("version-standard"))
                versions.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard"))
                versions.Add("L");

            if (versions.Count == 0)
                return availableUnits;

            /*
			 * Range capacità ricercati
			 */

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                coolingCapacityRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));

            // A tolerance band around the asked capacity, truncated to int. For example, 100 kW
            // asked with a 10 % tolerance gives (90, 110). Without an asked capacity the range
            // stays (0, 0).
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heatingCapacityRange = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));

            /*
			 * Estende la numerazione intelligente per tutte le taglie di questa famiglia.
			 */

            dt = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), coolingCapacityRange, heatingCapacityRange, null);
            if (dt == null || dt.Rows.Count == 0)
                return availableUnits;

            /*
			 * Verifica che i letimotiv delle machine incontrate siano all'interno del campo del dato chiller.
			 * Se lo sono viene aggiunta la machine ai risultati di ricerca.
			 * 
			 */

            List<string> availableOptions = unitConfig.GetChosenOptions();
            // availableOptions is one list that every row overwrites in place. Index 0 is set as
            // the size, and the version and application slots are found by key.
            List<Envelope> cEnv;
            bool unitFound = false;
            foreach (DataRow drow in dt.Rows)
            {
                availableOptions[0] = drow["Size"].ToString();
                availableOptions[unitConfig.GetKeyIndex("version")] = drow["Version"].ToString();
                // unitFound makes the first application that passes add the row once. Later
                // applications are skipped for that row.
                unitFound = false;

                foreach (string scenario in unitConfig.GetKeyOptionList("application"))
                {
                    if (!unitFound)
                    {
                        availableOptions[unitConfig.GetKeyIndex("application")] = scenario;
                        if (unitConfig.CheckConfiguration(availableOptions))
                        {
                            // The cooling envelope is tested on its X axis against the reference
                            // cooling inner outlet. The heating envelope is tested on its Y axis
                            // against the reference heating outer outlet. Both must pass.
                            List<Envelope> cEnv_target = loadEnvelopes(availableOptions[unitConfig.GetKeyIndex("size")], availableOptions[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling);
                            cEnv = loadEnvelopes(availableOptions[unitConfig.GetKeyIndex("size")], availableOptions[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Heating);

                            if (ListExtensions.IsInRangeOfXaxis(cEnv_target, (float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                                ListExtensions.IsInRangeOfYaxis(cEnv, (float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                            {
                                availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", availableOptions.ToArray())));
                                unitFound = true;
                            }
                        }
                    }
                }
            }

            return availableUnits;
        }

        /// <summary>
        /// Compares the frame length C, as millimetres, with maxLength. maxLength counts metres in
        /// metric systems and feet otherwise, so 3 means 3000 mm or 914.4 mm. A length of 0 is
        /// never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int frameLength = DS.GeneralData.Dimensions.C;

            if (frameLength == 0) return false;

            if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
                return frameLength > maxLength * 1000;
            else
                return frameLength > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null until data and engine are present. Passes the cooling and heating results,
        /// circuit counts and connections, with two blocks of null and zero values after them.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                        DS.Results.Cooling.Capacity,
                        DS.Results.Cooling.OuterExchanger.InletTemperature,
                        DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        DS.Results.Cooling.InnerExchanger.InletTemperature,
                        DS.Results.Cooling.InnerExchanger.OutletTemperature,

                        DS.Results.Heating.Capacity,
                        DS.Results.Heating.InnerExchanger.InletTemperature,
                        DS.Results.Heating.InnerExchanger.OutletTemperature,
                        DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature,

                        DS.GeneralData.CoolingCircuit.CircuitNumber,
                        DS.GeneralData.CoolingCircuit.CompressorNumber,
                        DS.GeneralData.OuterExchanger.Connections(),
                        DS.GeneralData.InnerExchanger.Connections(),

                        (string)null, 0, 0, 0.0, 0, 0.0,
                        (string)null, 0, 0, 0.0, 0, 0.0,

                        mSystem_converter
                        );
        }

        /// <summary>
        /// Only a warning request for partial recovery on applications "Y" or "Z" yields a note.
        /// Every other call returns an empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();

            if (DS == null) return notes;

            if (warningOnly && unitConfig.IsValue("heat_recovery", "D"))
            {
                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
            }

            return notes;
        }

        /*
		 * Modifica gli estremi dei textbox nell'interfaccia come segue:
		 * 
		 * - Tout può variare tra tre valori:
		 * -- Testo minimo spostabile di Tout minima maggiorata del DT standard				
		 * -- Testo massimo spostabile di Tout massima diminuita del DT standard
		 * -- Tout ottimale
		 * 
		 * - Tin:
		 * -- Tin minima possibile nelle macchine ricercate
		 * -- Tin massima possibile nelle macchine ricercate
		 * -- Tin ottimale
		 * 
		 */

        private void UpdateCondenserTwout(control_item tbox_win, control_item tbox_wout)
        {
            // The outer-exchanger outlet may range over 20–50. In Checking mode the upper limit
            // drops to the highest Y of the heating envelopes, and the default is capped at it.
            double lim_min = COOLING_GEO_WATER_OUT_MIN;
            double lim_max = COOLING_GEO_WATER_OUT_MAX;
            double opt = COOLING_GEO_WATER_OUT;

            // Rounded to 5 decimals before the range test.
            double newTout = Math.Round(tbox_wout.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                lim_max = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating).Max(envelope => envelope.MaxY());
                if (opt > lim_max)
                    opt = lim_max;
            }

            // An out-of-range outlet is reset to the default, keeping the outlet-minus-inlet step.
            // For example, inlet 50 and outlet 55 become 30 and 35.
            if (newTout < lim_min || newTout > lim_max)
            {
                double dt_cool = Math.Round(tbox_wout.value - tbox_win.value, 2);
                tbox_wout.value = opt;
                tbox_win.value = opt - dt_cool;
            }

            tbox_wout.minimum_value = lim_min;
            tbox_wout.maximum_value = lim_max;
            // The inlet maximum leaves room for the smallest step, so 50 − 3 gives 47.
            tbox_win.maximum_value = lim_max - COOLING_GEO_WATER_DT_MIN;
        }

        private void UpdateEvaporatorTwout(control_item tbox_win, control_item tbox_wout)
        {
            // The inner-exchanger outlet may range over −6 to 16. In Checking mode the upper limit
            // becomes the highest X of the cooling envelopes.
            double lim_min = COOLING_USR_WATER_OUT_MIN;
            double lim_max = COOLING_USR_WATER_OUT_MAX;
            double opt = COOLING_USR_WATER_OUT;

            double newTout = Math.Round(tbox_wout.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                lim_max = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling).Max(envelope => envelope.MaxX());
                if (opt > lim_max)
                    opt = lim_max;
            }

            // An out-of-range outlet is reset to the default, keeping the inlet-minus-outlet step.
            // For example, inlet 25 and outlet 20 become 12 and 7.
            if (newTout < lim_min || newTout > lim_max)
            {
                double dt_heat = Math.Round(tbox_win.value - tbox_wout.value, 2);
                tbox_wout.value = opt;
                tbox_win.value = opt + dt_heat;
            }
            tbox_wout.minimum_value = lim_min;
            tbox_wout.maximum_value = lim_max;
            // The inlet maximum adds the largest step: 16 + 10 gives 26.
            tbox_win.maximum_value = lim_max + COOLING_USR_WATER_DT_MAX;
        }

        /// <summary>
        /// Fills DS with results in three steps. First it describes the cooling, heating and
        /// recovery modes and runs one WaterToWater calculation. Unless the mode is Simple, it then
        /// adds energy analyses and part-load rows. Finally it computes the IPLV. It needs DS
        /// loaded by GetUnitData, and it reads and writes DS in place.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater UnitData;

            WaterToWater.UnitInfo cooling_unit = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heating_unit = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recovery_unit = new WaterToWater.UnitInfo();

            // Distance passed to both part-load calculations.
            double sound_pressure_distance_m = 1.0;

            // Cooling uses the GEO defaults on the outer exchanger and the USR defaults on the
            // inner one. The flow limits and K coefficients come from the loaded exchanger data.
            cooling_unit.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling_unit.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling_unit.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling_unit.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cooling_unit.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling_unit.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling_unit.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            cooling_unit.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling_unit.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling_unit.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling_unit.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling_unit.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling_unit.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling_unit.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            cooling_unit.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling_unit.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            cooling_unit.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling_unit.Power = DS.GeneralData.Cooling.Power;
            cooling_unit.Current = DS.GeneralData.Cooling.Current;
            cooling_unit.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            // When heating is not requested, heating_unit stays an empty UnitInfo.
            if (DS.Results.Heating.ToDo)
            {
                // The deep copy keeps the cooling exchanger temperatures, steps and flow limits
                // for heating. Only the polynomials and envelopes set below differ, and
                // cooling_unit stays untouched.
                heating_unit = cooling_unit.DeepCopy<WaterToWater.UnitInfo>();

                heating_unit.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
                heating_unit.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);

                heating_unit.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

                // Standard heating means an outer outlet of 45 with step 5 and an inner outlet of
                // 7 with step 3, both without glycol.
                if (DS.Results.Heating.OuterExchanger.OutletTemperature == HEATING_USR_WATER_OUT &&
                    DS.Results.Heating.OuterExchanger.ThermalStep == HEATING_USR_WATER_DT &&
                    DS.Results.Heating.OuterExchanger.Glycol == 0 &&

                    DS.Results.Heating.InnerExchanger.OutletTemperature == 7 &&
                    DS.Results.Heating.InnerExchanger.ThermalStep == 3 &&
                    DS.Results.Heating.InnerExchanger.Glycol == 0)
                {
                    // se ho in input condizioni standard di heating non occorre che io trasmetta la portata
                    // affinché si vada a fare una interpolazione che non ha senso perché tanto ho un poly proprio per quelle condizioni.
                    // se lo trasmetto un problema in interpolazione potrebbe causarmi un errore.

                    heating_unit.inner_exchanger.Qmin = Double.NaN;
                    heating_unit.inner_exchanger.Qmax = Double.NaN;
                }
            }

            // Partial recovery ("D") loads its own polynomial and sets Power to −1. Any other
            // recovery uses the total-recovery polynomial. Both feed the recovery exchanger data
            // into inner_exchanger.
            if (DS.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery_unit.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                    recovery_unit.Power = -1;
                }
                else
                {
                    recovery_unit.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                }
                recovery_unit.Capacity = DS.GeneralData.Recovery.Capacity;
                recovery_unit.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_unit.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery_unit.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_unit.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_unit.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_unit.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_unit.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null slots and IsWaterReversible are passed as they stand.
            // SkipStatusOnErrors is copied from this object before Run fills DS.
            UnitData = new WaterToWater(cooling_unit, null, heating_unit, recovery_unit, null, nominalVolt, unitVolt, DS.CalculationRule);
            UnitData.IsWaterReversible = true;

            // Impedisce ai risultati da bugs di impattare su tutta la selezione.
            UnitData.SkipStatusOnErrors = SkipStatusOnErrors;
            UnitData.Run(DS);

            // Messages are appended, so an earlier load's messages stay in DS.
            DS.Messages.AddRange(UnitData.Messages);

            // Aggiungo calcolo EER ecc.....

            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Simple)
                return;

            // The same keys serve the energy analyses, the part-load and the IPLV calculations
            // below.
            Tuple<string, string> polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Each energy analysis runs only when its mode succeeded and part-load data exists for
            // this size and keys.
            if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, partLoad.OperatingMode.Cooling))
                UnitData.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polySearchKeys.Item1, polySearchKeys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1.0, true);

            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, partLoad.OperatingMode.Heating))
                UnitData.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polySearchKeys.Item1, polySearchKeys.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1.0, true);

            /*
			 * partload part
			 */

            part_load.hasOptionalXP10 = hasOptionalXP10;

            // The first part-load row is seeded with the full-load exchanger flows, temperatures
            // and steps before part_load.Calculate fills the rows.
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool low_temperature = false;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                    DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                    out low_temperature, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    sound_pressure_distance_m, (List<pumpData>)null, (List<pumpData>)null, true, partLoad.OperatingMode.Cooling, DS.CalculationRule);

                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // Se load è 100% allora capacity e power totali in DS e in PartLoadData debbono coincidere
                    // per motivi di arrotondamenti numerici capita che in PartLoadData[0].Capacity sia < di DS.Results.Cooling.Capacita

                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // low_temperature comes back from part_load.Calculate and becomes a cooling
                // message.
                if (low_temperature)
                {
                    DS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                    {
                        where = zentaVio.Generic.eCalcWhere.Cooling,
                        message = zentaVio.Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // Heating copies flows into the first row only where its step is 0. Calculate receives
            // the cooling nominal capacity and power and HEATING_USR_WATER_OUT_MIN.
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                if (DS.Results.Heating.PartLoadData[0].OuterWaterDt == 0)
                    DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;

                if (DS.Results.Heating.PartLoadData[0].InnerWaterDt == 0)
                    DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;

                bool low_temperature = false;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                    DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN,
                    out low_temperature, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    sound_pressure_distance_m, (List<pumpData>)null, (List<pumpData>)null, true, partLoad.OperatingMode.Heating, DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    // Se load è 100% allora capacity e power totali in DS e in PartLoadData debbono coincidere
                    // per motivi di arrotondamenti numerici capita che in PartLoadData[0].Capacity sia < di DS.Results.Heating.Capacity

                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }
                // A heating low-temperature result is reported with the same condenser message,
                // under Heating.
                if (low_temperature)
                {
                    DS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                    {
                        where = zentaVio.Generic.eCalcWhere.Heating,
                        message = zentaVio.Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // Runs whenever the mode is not Simple, even when cooling failed. The pump lists are
            // deep-copied so the IPLV run leaves DS's pumps unchanged.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy<List<pumpData>>(), DS.Results.Cooling.InnerPumps.DeepCopy<List<pumpData>>(), true, zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Loads the polynomial for one quantity at the water temperature derived for the requested
        /// mode. Heating types are looked up as their cooling counterparts, at heating
        /// outer-exchanger temperatures. Partial recovery uses the cooling outer water, and total
        /// recovery uses the recovery inlet and outlet. Any other type gets NaN for the water
        /// temperature.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double GivenWater;

            Tuple<string, string> polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    GivenWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
                    break;
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    unitType = zentaVio.Generic.ePolyType.CoolingCapacity;
                    GivenWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    unitType = zentaVio.Generic.ePolyType.CoolingAbsorbed;
                    GivenWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                    GivenWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                default:
                    GivenWater = Double.NaN;
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, unitType, 0, GivenWater, 0);
        }

        /// <summary>
        /// Passes the "application" key where the overload expects a version.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// Always sends Cooling as the fixed fourth argument, with operationMode after it.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, zentaVio.Generic.eCalcWhere.Cooling, operationMode);
        }
    }
}
