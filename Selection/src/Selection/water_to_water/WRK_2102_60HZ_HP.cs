/*
 * Models one reversible water-to-water unit for selection. It sets default water temperature
 * ranges, loads the unit's database values for a commercial code, and runs the cooling, heating
 * and optional heat-recovery calculation. It also builds part-load data, operating envelopes, the
 * technical document and the list of candidate sizes. One of the Init overloads must run first,
 * because every other member reads unitConfig, unitCode and the limits that Setup writes.
 * GetUnitData caches the loaded data in DS and keys it by oldComCode, then calls calcWorkingModes,
 * which in turn uses loadPolyData, loadEnvelopes and the pumps set by loadPlumbingData.
 */
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using System.Linq;
using static PageDocument.Document;
using System.Collections.Generic;
using System;

namespace Selection.water_to_water
{
    class WRK_2102_60HZ_HP : _Base
    {
        /// <summary>
        /// Supply and nominal voltage. GetUnitData sets both to 460 before pumps are loaded;
        /// loadPlumbingData passes unitVolt to the pump query, and calcWorkingModes passes both to
        /// the WaterToWater calculator.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Set by either Init overload; UpdateHeatUsrTwout checks it to decide whether the heating
        /// outlet maximum comes from the envelopes.
        /// </summary>
        eSelectionType selType;

        public WRK_2102_60HZ_HP()
        {
        }

        /// <summary>
        /// Commercial code whose data DS currently holds. An empty value forces the next
        /// GetUnitData call to reload everything from the database.
        /// </summary>
        private string oldComCode = String.Empty;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Both Init overloads strip ".NA" from the code, so every later database lookup
            // through unitCode uses the shortened code.
            unitCode = unit_code.Replace(".NA", String.Empty);

            this.selType = sel_type;
            // Builds a private engine, so isEngineLinked is false. Later calls then push their own
            // commercial code into this engine before they query keys.
            unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is enabled only for Checking selections.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", String.Empty);
            // With a shared engine the selection type is not passed in; it is cast from 1 or 0
            // according to the engine's BindToMatches flag.
            this.selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            // A linked engine is never given a commercial code by this class; queries read
            // whatever code the shared engine already holds.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Resets the part-load helper and writes the default, minimum and maximum outlet
        /// temperatures and temperature differences for each exchanger and mode. calcWorkingModes
        /// copies these into the calculator inputs, and UpdateHeatUsrTwout uses the heating user
        /// outlet bounds.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_GEO_WATER_OUT = 34.61;

            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5.17;

            COOLING_USR_WATER_OUT_MIN = -4;
            COOLING_USR_WATER_OUT_MAX = 20;
            COOLING_USR_WATER_OUT = 6.67;

            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5.55;



            HEATING_GEO_WATER_OUT_MIN = -10;
            HEATING_GEO_WATER_OUT_MAX = 20;
            HEATING_GEO_WATER_OUT = 7;

            HEATING_USR_WATER_OUT_MIN = 20;
            HEATING_USR_WATER_OUT_MAX = 68;
            HEATING_USR_WATER_OUT = 45;

            HEATING_GEO_WATER_DT_MIN = 3;
            HEATING_GEO_WATER_DT_MAX = 10;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_DT_MIN = 3;
            HEATING_USR_WATER_DT_MAX = 20;
            HEATING_USR_WATER_DT = 5;



            RECOVERY_WATER_OUT_MIN = 25;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Marks the unit as water condensed, cooling-and-heating and gas reversible, with
            // EN14511 disabled.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Returns true when the unit loads and calculates without error messages. The database
        /// load is skipped when unitDS carries the same commercial code as the last successful
        /// load. In both cases DS ends up assigned back to unitDS.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Cached path: the engine is still re-pointed to the code, because other calls
                // such as PolynomialSearchKeys may have left a different code in the private
                // engine.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Only the calculation is repeated here. Messages already present in DS after
                    // the copy stop the call early and are handed back on unitDS.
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
                DS = unitDS;
                // Clearing the cache key before loading means any early false return below leaves
                // no valid cache, so the next call reloads instead of reusing half-filled data.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                DS.UnitSize = unitConfig.GetKey("size");
                // A commercial code that the engine cannot parse makes the call fail before
                // anything is read from the database.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 460;
                nominalVolt = 460;

                // Each version string is built by Generic.BuildDbVersion from the pump or
                // heat-recovery option keys. The recovery slot is empty when heat_recovery holds
                // the "°" value. A failed load returns false with oldComCode still empty.
                if (!DS.LoadValues(string.Empty,
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }),
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery") }), unitConfig.GetKey("heat_recovery"),
                    string.Empty,
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }),
                    string.Empty,
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }),
                    string.Empty,
                    false))
                {
                    return false;
                }

                // Runs after LoadValues, because it adds pump currents to the electrical values
                // that load filled in.
                loadPlumbingData();

                // The drawing is "WRK.jpg" when the technical space is empty and "WRK_SP.jpg"
                // otherwise.
                DS.GeneralData.Dimensions.DrawingName = String.Format("WRK{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Recorded only after every load step has succeeded, so later calls with this code
                // take the cached path.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the "model" key as the first search key and an empty version as the second. Both
        /// are empty when Init has not run or the commercial code fails to parse. loadPolyData and
        /// calcWorkingModes use these keys for polynomial and part-load lookups.
        /// </summary>
        public override Tuple<String, String> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(String.Empty, String.Empty);
            }

            string Voltage = unitConfig.GetKey("model");
            string Version = String.Empty;
            return Tuple.Create(Voltage, Version);
        }

        /// <summary>
        /// ctrls must hold at least two items: index 0 is passed as the inlet box and index 1 as
        /// the heating user outlet box that gets clamped.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateHeatUsrTwout(ctrls[0], ctrls[1]);
        }

        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // With a linked engine holding another code, this test fails and the base
            // implementation is used without the parameters. Otherwise parameters[1] is taken as
            // the water step, so parameters needs at least two values.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return this.loadEnvelopes(mode, parameters[1]);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns nothing unless both "water_heatpump" and "version-lownoise-standard" are among
        /// the searched keys. Otherwise each database size within the capacity window is kept only
        /// if its envelopes accept the reference outlet temperatures.
        /// </summary>
        public override List<Tuple<String, String>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("water_heatpump"))
            {
                return list;
            }
            if (!searchedKeys.Contains("version-lownoise-standard"))
            {
                return list;
            }

            Tuple<int, int> CoolingRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // The window is the asked capacity plus and minus its percentage tolerance,
                // truncated to int: 100 asked with 10 % tolerance gives (90, 110). A zero asked
                // capacity leaves (0, 0) for FindUnitRange.
                CoolingRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));
            }
            Tuple<int, int> HeatingRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                HeatingRange = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)));
            }

            var all_data = Generic.FindUnitRange(this.unitCode, null, CoolingRange, HeatingRange, null);
            if (all_data == null || all_data.Rows.Count == 0)
            {
                return list;
            }

            var unitConfiguration = unitConfig.GetChosenOptions();
            foreach (System.Data.DataRow row in all_data.Rows)
            {
                // Index 0 of the chosen options receives each row's size. The envelopes then use
                // the entry at the "size" key index.
                unitConfiguration[0] = row["Size"].ToString();
                // Cooling envelopes use NaN as the step, and loadEnvelopes never trims cooling
                // lists anyway. Heating envelopes are trimmed by the reference heating thermal
                // step.
                var coolingEnvelopes = this.loadEnvelopes(unitConfiguration[unitConfig.GetKeyIndex("size")], String.Empty, eCalcWhere.Cooling, double.NaN);
                var heatingEnvelopes = this.loadEnvelopes(unitConfiguration[unitConfig.GetKeyIndex("size")], String.Empty, eCalcWhere.Heating, referenceDS.Results.Heating.InnerExchanger.ThermalStep);
                // A size qualifies when the cooling user outlet lies within the cooling envelopes'
                // X range and the heating user outlet lies within the heating envelopes' Y range.
                if (coolingEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                    heatingEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.InnerExchanger.OutletTemperature))
                {
                    // The name joins the unit name with every chosen option string, the size now
                    // included.
                    list.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + String.Join(String.Empty, unitConfiguration.ToArray())));
                }
            }

            return list;
        }

        #region override methods
        /// <summary>
        /// Compares the unit length B, taken as millimetres, with maxLength given in metres or
        /// feet. With metric units a limit of 6 becomes 6000, so B = 6500 is too long. A length of
        /// 0 never counts as too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.B;
            if (length == 0)
            {
                return false;
            }
            else if (MySession.Current.AppSystem.IsMetricLength())
            {
                return length > maxLength * 1000;
            }
            else
            {
                return length > maxLength * 304.8;
            }
        }

        /// <summary>
        /// Returns null until data and engine exist. A pump key is passed as null when that pump
        /// option holds the "°" value; both pump counts come from the cooling lists.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
            {
                return null;
            }

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature,
                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature,
                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.OuterExchanger.InletTemperature,
                DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.Results.Heating.InnerExchanger.InletTemperature,
                DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo", DS.Results.Cooling.OuterPumps.Count,
                DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0,
                unitConfig.IsValue("pump_user", "°") ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count,
                DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                mSystem_converter);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Clamps the heating user outlet box. In Checking mode the upper bound becomes the highest
        /// MaxY of the heating envelopes picked by the box difference. For example, outlet 45 and
        /// inlet 40 give a step of 5, which keeps the first envelope. A value outside the bounds is
        /// reset to the default of 45, and the bounds are then written to the control.
        /// </summary>
        private void UpdateHeatUsrTwout(control_item tbox_win, control_item tbox)
        {
            double min = HEATING_USR_WATER_OUT_MIN;
            double max = HEATING_USR_WATER_OUT_MAX;
            double def = HEATING_USR_WATER_OUT;
            // Rounding to five decimals keeps tiny floating-point noise from pushing a boundary
            // value out of range.
            double v = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                var list = this.loadEnvelopes(eCalcWhere.Heating, tbox.value - tbox_win.value);
                max = list.Max(envelope => envelope.MaxY());
            }

            if (v < min || v > max)
            {
                tbox.value = def;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Copies the Setup defaults and the database exchanger data into cooling, heating and
        /// recovery inputs. It then runs the WaterToWater calculator on DS and appends its
        /// messages. Finally it adds a heating envelope check and part-load data unless only the
        /// potential is being computed.
        /// </summary>
        private void calcWorkingModes()
        {
            var data_cooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            #region cooling data
            data_cooling.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
            data_cooling.outer_exchanger.DT = this.COOLING_GEO_WATER_DT;
            data_cooling.outer_exchanger.DT_min = this.COOLING_GEO_WATER_DT_MIN;
            data_cooling.outer_exchanger.DT_max = this.COOLING_GEO_WATER_DT_MAX;
            // Cooling uses Kcoefficient and heating uses Kcoefficient2, while both modes share the
            // same minimum and maximum flows.
            data_cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            data_cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            data_cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            data_cooling.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
            data_cooling.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
            data_cooling.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
            data_cooling.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
            data_cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            data_cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            data_cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            data_cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            data_cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            data_cooling.Capacity = DS.GeneralData.Cooling.Capacity;
            data_cooling.Power = DS.GeneralData.Cooling.Power;
            data_cooling.Current = DS.GeneralData.Cooling.Current;
            data_cooling.envelopes = this.loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.ThermalStep);
            #endregion

            #region heating data
            var data_heating = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            data_heating.outer_exchanger.WaterOut_temperature = this.HEATING_GEO_WATER_OUT;
            data_heating.outer_exchanger.DT = this.HEATING_GEO_WATER_DT;
            data_heating.outer_exchanger.DT_min = this.HEATING_GEO_WATER_DT_MIN;
            data_heating.outer_exchanger.DT_max = this.HEATING_GEO_WATER_DT_MAX;
            data_heating.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
            data_heating.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            data_heating.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            data_heating.inner_exchanger.WaterOut_temperature = this.HEATING_USR_WATER_OUT;
            data_heating.inner_exchanger.DT = this.HEATING_USR_WATER_DT;
            data_heating.inner_exchanger.DT_min = this.HEATING_USR_WATER_DT_MIN;
            data_heating.inner_exchanger.DT_max = this.HEATING_USR_WATER_DT_MAX;
            data_heating.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            data_heating.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            data_heating.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            data_heating.Capacity = DS.GeneralData.Heating.Capacity;
            data_heating.Power = DS.GeneralData.Heating.Power;
            data_heating.Current = DS.GeneralData.Heating.Current;

            data_heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            data_heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

            // When the heating user side is calculated from water flow, the thermal step is a
            // result of the run, so envelopes are loaded untrimmed (NaN step) and checked again
            // afterwards.
            double heating_envelope_step = (DS.Results.Heating.InnerExchanger.CalcMethod == Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.WaterFlow) ? double.NaN : DS.Results.Heating.InnerExchanger.ThermalStep;
            data_heating.envelopes = loadEnvelopes(eCalcWhere.Heating, heating_envelope_step);
            #endregion

            #region heat_recovery data
            var data_recovery = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            // The recovery input stays empty unless recovery is requested. Power is set to -1 in
            // that case.
            if (DS.Results.Recovery.ToDo)
            {
                data_recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                data_recovery.Power = -1;
                data_recovery.Capacity = DS.GeneralData.Recovery.Capacity;
                data_recovery.inner_exchanger.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                data_recovery.inner_exchanger.DT = this.RECOVERY_WATER_DT;
                data_recovery.inner_exchanger.DT_min = this.RECOVERY_WATER_DT_MIN;
                data_recovery.inner_exchanger.DT_max = this.RECOVERY_WATER_DT_MAX;
                data_recovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                data_recovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                data_recovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            #endregion

            var unit = new Aldenex.ChillerSelector.WaterToWater(data_cooling, null, data_heating, data_recovery, null, nominalVolt, unitVolt, DS.CalculationRule);
            unit.SkipStatusOnErrors = this.SkipStatusOnErrors;
            unit.Run(DS);
            DS.Messages.AddRange(unit.Messages);

            // After the run the heating envelope is trimmed by the computed thermal step. If
            // CheckEnvelope returns -1 for the outer and user outlet pair, an OutOfLimits heating
            // message is added.
            if (DS.Results.Heating.InnerExchanger.CalcMethod == Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                DS.Results.Heating.Envelopes = this.loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.ThermalStep);
                if (Aldenex.ChillerSelector.Calculator.CheckEnvelope((float)DS.Results.Heating.OuterExchanger.OutletTemperature, (float)DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.Envelopes) == -1)
                {
                    DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Heating, message = eCalcMessages.OutOfLimits });
                }
            }

            // Selection potential needs only the main results, so the part-load work below is
            // skipped.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.SelectionPotential)
            {
                return;
            }

            var coolingKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heatingKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Entry 0 of each part-load list is overwritten with the nominal capacity and power
            // before Calculate4AHRI runs. The cooling circuit's thermal dispersion is passed for
            // both modes.
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), coolingKeys.Item1, coolingKeys.Item2, DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    DS.Results.Cooling.OuterPumps.DeepCopy(),
                    DS.Results.Cooling.InnerPumps.DeepCopy(),
                    unit.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling);
            }

            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Heating.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), heatingKeys.Item1, heatingKeys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient2, DS.GeneralData.InnerExchanger.Kcoefficient2,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    DS.Results.Heating.OuterPumps.DeepCopy(),
                    DS.Results.Heating.InnerPumps.DeepCopy(),
                    unit.IsWaterReversible, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Always takes the search keys from the cooling mode, whatever the polynomial type. The
        /// outlet water argument comes from the cooling outer exchanger for cooling and
        /// partial-recovery types, from the heating outer exchanger for heating types, and is NaN
        /// for any other type.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double outletWater = 0;
            var computationalKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT,
                        DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT,
                        DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    outletWater = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), computationalKeys.Item1, computationalKeys.Item2, unitType, 0, outletWater);
        }

        /// <summary>
        /// Loads from DB the list of pumps for the selected version and size
        /// and sets the correct values for electricals of unit.
        /// </summary>
        private void loadPlumbingData()
        {
            // Nothing is loaded when both pump options hold the "°" value. If only one does, both
            // lists are still queried with their keys.
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
            {
                return;
            }

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_geo"), unitVolt);

            // Heating pump lists are filled by DeepCopy of the cooling lists rather than by a
            // second database query.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Each pump's maximum input current is added to FLA, LRA, MCA and MOP, but only to
            // values already above zero, so a zero value stays zero. For example, FLA 50 with
            // inner pumps of 3.2 and 3.2 and an outer pump of 2.1 becomes 58.5. Only the cooling
            // lists are summed, so each pump counts once.
            foreach (var pump in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.MCA > 0)
                {
                    DS.GeneralData.Electrics.MCA += pump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.MOP > 0)
                {
                    DS.GeneralData.Electrics.MOP += pump.MaximumInputCurrent;
                }
            }
            foreach (var pump in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.MCA > 0)
                {
                    DS.GeneralData.Electrics.MCA += pump.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.MOP > 0)
                {
                    DS.GeneralData.Electrics.MOP += pump.MaximumInputCurrent;
                }
            }

            // A failed pump match adds a PumpMissedMatch message flagged as not clearable.
            if (!DS.Results.hasPumps())
            {
                DS.Messages.Add(new CalculationMessage
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false,
                });
            }
        }

        /// <summary>
        /// Uses the engine's current size and an empty version.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode, double water_step)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, operationMode, water_step);
        }

        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode, double water_step)
        {
            var list = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, eCalcWhere.None);

            // Only heating lists with a real step are trimmed. A step below 8 removes the second
            // envelope, so 5 keeps the first; 8 or more removes the first. RemoveAt(1) needs at
            // least two envelopes from the database.
            if (operationMode == eCalcWhere.Heating && !double.IsNaN(water_step))
            {
                if (water_step < 8)
                {
                    list.RemoveAt(1);
                }
                else
                {
                    list.RemoveAt(0);
                }
            }

            return list;
        }
        #endregion
    }
}
