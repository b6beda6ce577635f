/*
 * Configures and calculates one polyvalent air-condensed unit for selection. Init binds a
 * configuration engine to a commercial code, and Setup fixes the reference temperatures and ranges
 * for cooling, heating and recovery. GetUnitData is the main entry point. For a new commercial
 * code it loads database values, reference conditions, the drawing name and the pumps into the
 * shared working object `ke`. When asked, it then runs calcWorkingModes, which builds four mode
 * references, runs the air-to-water calculation and fills the part-load tables and the IPLV index.
 * The other overrides answer queries from the same engine and from the data of the last load, so
 * Init must run before any of them.
 */
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps state between calls: the configuration engine and unit code set by Init, the
    /// commercial code whose data `ke` holds, and standby pump counts found while loading plumbing.
    /// </summary>
    class NRP_1907_PO : _Base
    {
        /// <summary>
        /// Both voltages are set to 400 on each new load in GetUnitData. They are then passed to
        /// pump loading and to the calculator, so they must be set before loadPlumbingData runs.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Commercial code whose data `ke` currently holds. GetUnitData compares against it to skip
        /// reloading, and it is emptied again whenever parsing or loading fails.
        /// </summary>
        private string oldComCode = String.Empty;
        /// <summary>
        /// Checking mode makes UpdateCoolTBS take its range from the cooling envelopes instead of
        /// the fixed limits. Either Init overload sets it.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Standby pump counts are added to the running pump counts in TechnicalDocument.
        /// loadPlumbingData resets them to zero on every load.
        /// </summary>
        private int standby_pumps;
        private int rec_standby_pumps;

        /// <summary>
        /// The engine receives the full unit code, while unitCode drops ".UE" because it is the key
        /// for database lookups; for example "X.UE" becomes "X". BindToMatches is on only in
        /// Checking mode. Because isEngineLinked is false, later calls push each commercial code
        /// into the engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            this.Setup();
        }

        /// <summary>
        /// The selection type is read back from the engine's BindToMatches, which is the reverse of
        /// the first overload. Marking the engine as linked stops later methods from overwriting
        /// its commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            this.Setup();
        }
        /// <summary>
        /// Sets fixed defaults and limits, which are in °C for temperatures and K for steps. The
        /// reference values feed the reference conditions in GetUnitData, the mode references in
        /// calcWorkingModes and the fallback value in UpdateCoolTBS. A new partLoad object is
        /// created on each Init.
        /// </summary>
        private void Setup()
        {
            this.part_load = new Aldenex.ChillerSelector.partLoad();

            // Outside Checking mode this −10…50 range bounds the cooling air box, and 35 is the
            // value put back when an entry falls outside it.
            this.COOLING_AIR_MIN = -10; // [°C - °F]
            this.COOLING_AIR_MAX = 50;  // [°C - °F]
            this.COOLING_AIR = 35;  // [°C - °F]
            this.COOLING_WATER_OUT_MIN = 4; // [°C - °F]
            this.COOLING_WATER_OUT_MAX = 18;    // [°C - °F]
            this.COOLING_WATER_OUT = 7; // [°C - °F]
            this.COOLING_WATER_DT_MIN = 3; // [K - K]
            this.COOLING_WATER_DT_MAX = 10;    // [K - K]
            this.COOLING_WATER_DT = 5; // [K - K]

            this.HEATING_AIR_MIN = -15; // [°C - °F]
            this.HEATING_AIR_MAX = 42;  // [°C - °F]
            this.HEATING_AIR = 7;  // [°C - °F]
            this.HEATING_WATER_OUT_MIN = 25; // [°C - °F]
            this.HEATING_WATER_OUT_MAX = 55;    // [°C - °F]
            this.HEATING_WATER_OUT = 45; // [°C - °F]
            this.HEATING_WATER_DT_MIN = 3; // [K - K]
            this.HEATING_WATER_DT_MAX = 10;    // [K - K]
            this.HEATING_WATER_DT = 5; // [K - K]

            this.RECOVERY_WATER_OUT_MIN = 30; // [°C - °F]
            this.RECOVERY_WATER_OUT_MAX = 55;    // [°C - °F]
            this.RECOVERY_WATER_OUT = 45; // [°C - °F]
            this.RECOVERY_WATER_DT_MIN = 3; // [K - K]
            this.RECOVERY_WATER_DT_MAX = 15;    // [K - K]
            this.RECOVERY_WATER_DT = 5; // [K - K]

            // Marks the model as an air-condensed, gas-reversible polyvalent unit for callers that
            // read UnitInfo.
            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.Polyvalent;
            this.UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// With the same commercial code as last time, only the engine code is reapplied and, if
        /// calculating, ke is refreshed from the caller's object. With a new code, everything is
        /// loaded first. In both cases the calculation runs only when CalculateToo is true, and the
        /// caller's reference is finally replaced by ke.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The library call refreshes ke from the caller's object while keeping the
                    // already loaded pumps. Any message left in ke is handed back to the caller,
                    // and the method stops before calculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // On a new commercial code, ke takes the caller's object as its environment.
                // oldComCode is updated before any early return and cleared again on a parsing or
                // loading error, so the next call with the same code loads again.
                this.ke = unitDS; // Copy Environment

                this.oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) unitConfig.CommercialCode = this.ke.CommercialCode;

                // The size key is read only after the engine has received the new code. The engine
                // message is checked right after, so a code that cannot be parsed stops the load
                // before ClearData and leaves the cache empty.
                this.ke.UnitSize = this.unitConfig.GetKey("size");

                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { this.oldComCode = String.Empty; return false; }

                // Data is cleared before the rates and LoadValues fill it, so nothing from the
                // previous unit survives a reload.
                this.ke.ClearData();
                this.ke.rateItaly = this.unitConfig.UnitRateIta;
                this.ke.rateForeign = this.unitConfig.UnitRateExp;

                this.unitVolt = 400; this.nominalVolt = 400;

                // The trailing comments label each argument group. The first composite key, built
                // from version and fan_group, is the same key loadEnvelopes uses. If loading
                // fails, the cache is emptied so the next call tries again.
                if (!this.ke.LoadValues(this.unitConfig.GetKey("version"), BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group")),         // Cooling Data
                                        BuildDbVersion("M", this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),         // Cooling Heads
                                        BuildDbVersion("R", this.unitConfig.GetKey("version"), this.unitConfig.GetKey("rec_plumbing")),     // Recovery Heads
                                        "D", this.unitConfig.GetKey("version"), this.unitConfig.GetKey("version"),                        // H.R.Options
                                        this.unitConfig.GetKey("version"),                 // Pumps
                                        BuildDbVersion(this.unitConfig.GetKey("version")),
                                        string.Empty))                                                  // Pumps in series
                {
                    this.oldComCode = String.Empty;
                    return false;
                }

                // This factor of 0.95 is used later in the recovery part-load calculation and in
                // the Recovery_CoolData capacity formula.
                this.ke.GeneralData.CoolingCircuit.ThermalDispersion = 0.95;

                this.ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Cooling water enters warmer than it leaves: with the defaults, inlet = 7 + 5 =
                // 12 and outlet = 7.
                this.ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                this.ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // The heating wet-bulb reference is one degree below dry-bulb, so 7 gives 6. The
                // heating water inlet is the outlet minus the step: 45 − 5 = 40.
                this.ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                this.ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                this.ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Dimensions
                if (this.unitConfig.IsSizeEqualTo("1805") || this.ke.GeneralData.Cooling.AirExchanger.Number / 2 > 5)
                {
                    this.ke.GeneralData.Dimensions.DrawingName = "VBlock_QEl.jpg";
                }
                else
                {
                    this.ke.GeneralData.Dimensions.DrawingName = "VBlock_QEc.jpg";
                }

                // The final drawing name uses "e" for size 1805 or when half the air exchanger
                // count exceeds 5 (for example 12 exchangers gives 6), and "i" otherwise. It adds
                // "_SP" when the technical space is not empty, so size 1805 with a technical space
                // gives "VBlock_QEe_SP.jpg".
                this.ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                                                                            (this.unitConfig.IsSizeEqualTo("1805") || this.ke.GeneralData.Cooling.AirExchanger.Number / 2 > 5) ? "e" : "i",
                                                                            this.ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Plumbing is loaded after LoadValues because pump currents are added onto the
                // FLA/LRA values that LoadValues filled, using the voltage set above.
                this.loadPlumbingData();
            }

            // DCPXon is cleared here and is set again only by a calculation run. The result is
            // false whenever ke holds error messages, including those from the calculation.
            this.DCPXon = false;
            // Calculation happens only on request, so a call with CalculateToo false returns
            // loaded data with no new results and with DCPXon left false.
            if (CalculateToo) this.calcWorkingModes();

            // The caller gets ke back. On a new code ke was already the caller's object, so the
            // caller then holds the same instance that this class keeps using.
            unitDS = this.ke;

            return !this.ke.Messages.HasErrors();
        }

        /// <summary>
        /// The mode argument is not read, so every caller gets the same pair: "H" and the engine's
        /// version key. An empty pair comes back when Init has not run or, for a non-linked engine,
        /// when the given code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null) return Tuple.Create(String.Empty, String.Empty);

            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(String.Empty, String.Empty);
            }

            string coolingPolyType = "H";
            string versionCode = this.unitConfig.GetKey("version");

            return Tuple.Create(coolingPolyType, versionCode);
        }

        /// <summary>
        /// Only the first control is handled, as the cooling air temperature box, so the list must
        /// hold at least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) this.unitConfig.CommercialCode = commercial_code;

            this.UpdateCoolTBS(ctrls[0]);
        }

        /// <summary>
        /// For a non-linked engine the code is set first, so the comparison normally holds and the
        /// model's own envelopes are returned. A linked engine holding a different code falls back
        /// to the base class. The extra parameters are not forwarded.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) this.unitConfig.CommercialCode = commercialCode;

            if (this.unitConfig.CommercialCode == commercialCode) return this.loadEnvelopes(mode);
            else return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns candidate unit codes only when "air_multifunction" and at least one supported
        /// version key were searched. Each version key maps to a database version code, and the
        /// asked capacities with their tolerances form the search window. Every matching database
        /// row is then expanded over all fan_group and application options, and each combination
        /// that passes the engine check is kept.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>();
            DataTable dtValues;
            List<string> versionCode = new List<string>();
            Tuple<int, int> coolingCapacity = new Tuple<int, int>(0, 0); Tuple<int, int> heatingCapacity = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_multifunction") || (!searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-lownoise-highefficiency"))) {
                return retList;
            }

            if (searchedKeys.Contains("version-highefficiency")) {
                versionCode.Add("A");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency")) {
                versionCode.Add("E");
            }

            if (versionCode.Count == 0) return retList;

            for (int i = 0; i < versionCode.Count; i++)
            {
                versionCode[i] = BuildDbVersion(versionCode[i]);
            }

            // A capacity that was not asked keeps the (0, 0) window passed to FindUnitRange.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolingCapacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                        referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatingCapacity = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                                                        referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            dtValues = FindUnitRange(this.unitCode, versionCode.ToArray(), coolingCapacity, heatingCapacity, null);

            if (dtValues == null || dtValues.Rows.Count == 0) return retList;

            // The engine's chosen options are edited in place for every candidate. Index 0 holds
            // the size, and the version, fan_group and application slots are found by key index,
            // so options not touched here keep their configured values.
            List<string> configuratedValues = unitConfig.GetChosenOptions();

            foreach (DataRow row in dtValues.Rows)
            {
                configuratedValues[0] = row["Size"].ToString(); // Size
                configuratedValues[this.unitConfig.GetKeyIndex("version")] = row["Version"].ToString();     // Version

                foreach (string fan_group in unitConfig.GetKeyOptionList("fan_group"))
                {
                    configuratedValues[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        configuratedValues[unitConfig.GetKeyIndex("application")] = application;

                        if (unitConfig.CheckConfiguration(configuratedValues))
                        {
                            // The display text is the unit name followed by all option values
                            // joined without separators.
                            retList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configuratedValues.ToArray())));
                        }
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Compares the loaded length C, in millimetres, with maxLength, which is taken as metres
        /// in metric mode and feet otherwise. For example, a limit of 6 becomes 6000 or 1828.8. A
        /// length of 0 means no value was loaded and is never too long. ke must have been filled by
        /// GetUnitData first.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int u_len = this.ke.GeneralData.Dimensions.C;
            if (u_len == 0) return false;

            if (MySession.Current.AppSystem.IsMetricLength()) return u_len > (maxLength * 1000);
            else return u_len > (maxLength * 304.8);
        }

        /// <summary>
        /// Fan speed control is reported only for fan_group "J".
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return this.unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null until a unit has been loaded. Pump counts in the document include standby
        /// pumps, and a plumbing slot is passed as null when its option is "00", meaning no
        /// hydraulic kit. The resin flag comes from fan_group "°", and the fan speed flag is the
        /// reverse of the "J" check.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            bool is_resin;

            if (this.ke == null || this.unitConfig == null) return null;

            is_resin = this.unitConfig.IsValue("fan_group", "°");

            return Generic.GetTechnicalDocument(language, this.unitConfig,
                                                "model", !this.unitConfig.IsValue("fan_group", "J"), is_resin, false,
                                                this.ke.Results.Cooling.Capacity, this.ke.Results.Cooling.AirExchanger.DryTemperature, this.ke.Results.Cooling.WaterExchanger.InletTemperature, this.ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                this.ke.Results.Heating.Capacity, this.ke.Results.Heating.AirExchanger.DryTemperature, this.ke.Results.Heating.AirExchanger.WetTemperature, this.ke.Results.Heating.WaterExchanger.InletTemperature, this.ke.Results.Heating.WaterExchanger.OutletTemperature,
                                                this.ke.GeneralData.CoolingCircuit.CircuitNumber, this.ke.GeneralData.CoolingCircuit.CompressorNumber, this.ke.GeneralData.Cooling.AirExchanger.Number, this.ke.GeneralData.WaterExchanger.Connections(),
                                                this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing", this.ke.Results.Cooling.Pumps.Count + this.standby_pumps, this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber, this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                this.ke.GeneralData.RecoveryExchanger.Connections(),
                                                this.unitConfig.IsValue("rec_plumbing", "00") ? null : "rec_plumbing", this.ke.Results.Recovery.Pumps.Count + this.rec_standby_pumps, this.ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionNumber, this.ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionCapacity, this.ke.GeneralData.RecoveryExchanger.HydroKit.TankNumber, this.ke.GeneralData.RecoveryExchanger.HydroKit.TankCapacity,
                                                this.mSystem_converter);
        }
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retList = new List<baseElement>();

            if (this.ke == null) return retList;

            return retList;
        }

        /// <summary>
        /// The entry is rounded to five decimals before the range check. In Checking mode the range
        /// becomes the lowest MinY and highest MaxY over all cooling envelopes. An entry outside
        /// the range is reset to the reference of 35, so 52 against the default maximum of 50
        /// becomes 35. The box limits are always rewritten.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double t_min = this.COOLING_AIR_MIN, t_max = this.COOLING_AIR_MAX;
            double t_ref = this.COOLING_AIR;
            double actual_value = Math.Round(tbox.value, 5);

            if (this.selType == eSelectionType.Checking)
            {
                List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = this.loadEnvelopes(eCalcWhere.Cooling);

                t_min = envelopes.Min(envelope => envelope.MinY());
                t_max = envelopes.Max(envelope => envelope.MaxY());
            }

            if (actual_value < t_min || actual_value > t_max) tbox.value = t_ref;

            tbox.minimum_value = t_min;
            tbox.maximum_value = t_max;
        }
        /// <summary>
        /// Builds four full-load references (cooling, free cooling, heating, recovery) from ke's
        /// general data, the Setup values, polynomials and envelopes. It then runs the air-to-water
        /// calculator on ke, merges its messages and, unless only full load is wanted, fills
        /// part-load tables for each active mode and the IPLV index.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater cw;

            Aldenex.ChillerSelector.AirToWater.UnitInfo cool_ref = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo freecool_ref = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo heat_ref = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo recovery_ref = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            cool_ref.Capacity = this.ke.GeneralData.Cooling.Capacity;
            cool_ref.Power = this.ke.GeneralData.Cooling.Power;
            cool_ref.Current = this.ke.GeneralData.Cooling.Current;

            cool_ref.Air_temperature = this.COOLING_AIR;
            cool_ref.WaterOut_temperature = this.COOLING_WATER_OUT;
            cool_ref.DT = this.COOLING_WATER_DT;
            cool_ref.DT_min = this.COOLING_WATER_DT_MIN;
            cool_ref.DT_max = this.COOLING_WATER_DT_MAX;
            cool_ref.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            cool_ref.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            cool_ref.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;

            // loadPolyData reads exchanger temperatures from ke's current results, which at this
            // point still hold the values from before Run.
            cool_ref.coeff_capacity = this.loadPolyData(ePolyType.CoolingCapacity);
            cool_ref.coeff_power = this.loadPolyData(ePolyType.CoolingAbsorbed);
            cool_ref.envelopes = this.loadEnvelopes(eCalcWhere.Cooling);

            // The free-cooling reference uses the heating reference temperatures, heating
            // polynomials and the second water exchanger coefficient. It is discarded below unless
            // the application is "2".
            freecool_ref.Capacity = this.ke.GeneralData.FreeCooling.Capacity;
            freecool_ref.Power = this.ke.GeneralData.FreeCooling.Power;
            freecool_ref.Current = this.ke.GeneralData.FreeCooling.Current;

            freecool_ref.Air_temperature = this.HEATING_AIR;
            freecool_ref.WaterOut_temperature = this.HEATING_WATER_OUT;
            freecool_ref.DT = this.HEATING_WATER_DT;
            freecool_ref.DT_min = this.HEATING_WATER_DT_MIN;
            freecool_ref.DT_max = this.HEATING_WATER_DT_MAX;
            freecool_ref.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient2;
            freecool_ref.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            freecool_ref.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;

            freecool_ref.coeff_capacity = this.loadPolyData(ePolyType.HeatingCapacity);
            freecool_ref.coeff_power = this.loadPolyData(ePolyType.HeatingAbsorbed);
            freecool_ref.envelopes = this.loadEnvelopes(eCalcWhere.Heating);

            heat_ref.Capacity = this.ke.GeneralData.Heating.Capacity;
            heat_ref.Power = this.ke.GeneralData.Heating.Power;
            heat_ref.Current = this.ke.GeneralData.Heating.Current;

            heat_ref.Air_temperature = this.HEATING_AIR;
            heat_ref.WaterOut_temperature = this.HEATING_WATER_OUT;
            heat_ref.DT = this.HEATING_WATER_DT;
            heat_ref.DT_min = this.HEATING_WATER_DT_MIN;
            heat_ref.DT_max = this.HEATING_WATER_DT_MAX;
            // The heating reference uses the air-mode recovery polynomials and the recovery
            // exchanger coefficient, but keeps the main water exchanger flow limits.
            heat_ref.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient2;
            heat_ref.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            heat_ref.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;

            heat_ref.coeff_capacity = this.loadPolyData(ePolyType.PolivalentCapacity_AirModeRecovery);
            heat_ref.coeff_power = this.loadPolyData(ePolyType.PolivalentAbsorbed_AirModeRecovery);
            heat_ref.envelopes = this.loadEnvelopes(eCalcWhere.Heating);

            // The recovery reference has no air temperature; its conditions come only from the
            // recovery water side.
            recovery_ref.Capacity = this.ke.GeneralData.Recovery.Capacity;
            recovery_ref.Power = this.ke.GeneralData.Recovery.Power;
            recovery_ref.Current = this.ke.GeneralData.Recovery.Current;

            recovery_ref.WaterOut_temperature = this.RECOVERY_WATER_OUT;
            recovery_ref.DT = this.RECOVERY_WATER_DT;
            recovery_ref.DT_min = this.RECOVERY_WATER_DT_MIN;
            recovery_ref.DT_max = this.RECOVERY_WATER_DT_MAX;
            recovery_ref.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient2;
            recovery_ref.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
            recovery_ref.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;

            recovery_ref.coeff_capacity = this.loadPolyData(ePolyType.PolivalentCapacity_WaterModeRecovery);
            recovery_ref.coeff_power = this.loadPolyData(ePolyType.PolivalentAbsorbed_WaterModeRecovery);


            // The order matters in this branch. FreeCooling must copy Heating before Heating is
            // overwritten by Recovery, and FreeCooling shares the cooling pump list.
            if (this.unitConfig.IsValue("application", "2"))
            {
                // In Free 2 Pipes applications Heating data must be copyed into FreeCooling data ...
                this.ke.Results.FreeCooling = this.ke.Results.Heating.DeepCopy();
                this.ke.Results.FreeCooling.Pumps = this.ke.Results.Cooling.Pumps;
                // ... Recovery data into Heating data ...
                this.ke.Results.Heating = this.ke.Results.Recovery.DeepCopy();
            }
            else
            {
                // Without application "2" the calculator gets no free-cooling reference. Heating
                // takes a copy of the recovery pumps before Recovery is replaced by a copy of
                // Heating, so Recovery ends up with those same pumps.
                freecool_ref = null;

                this.ke.Results.Heating.Pumps = this.ke.Results.Recovery.Pumps.DeepCopy();
                // ... Heating data into Recovery data ...
                this.ke.Results.Recovery = this.ke.Results.Heating.DeepCopy();
            }

            // DCPX : Data on exchanger -> so no conversion from Metric to Imperial
            cw = new Aldenex.ChillerSelector.AirToWater(cool_ref, freecool_ref, heat_ref, recovery_ref, this.nominalVolt, this.unitVolt, this.ke.CalculationRule);

            // cw is the calculator built just above, and both flags are set before Run.
            cw.IsPolyvalent = true; cw.IsVBlock = true;

            cw.SkipStatusOnErrors = this.SkipStatusOnErrors;

            // Run works on ke directly. Its DCP state and messages are collected afterwards, so
            // they reflect this run only.
            cw.Run(ke);

            this.DCPXon = cw.IsDCPactive;

            this.ke.Messages.AddRange(cw.Messages);

            // OnlyFullLoad stops here, which skips every part-load table and leaves the IPLV index
            // unchanged.
            if (this.CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.OnlyFullLoad) return;

            // The pairs are requested per mode, but with PolynomialSearchKeys as shown both are
            // ("H", version).
            var cooling_poly_keys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            var heating_poly_keys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, this.unitConfig.CommercialCode);

            // Each energy analysis runs only when its mode solved (Status) and part-load data
            // exists for the size and keys. The two-pipe heating analysis also requires
            // application "2".
            if (this.ke.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), cooling_poly_keys.Item1, cooling_poly_keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                cw.Calculate_Cooling_EnergyAnalysis(ref ke, this.unitCode, cooling_poly_keys.Item1, cooling_poly_keys.Item2, this.COOLING_WATER_DT);
            }

            if (this.ke.Results.Heating.Status && this.unitConfig.IsValue("application", "2") && Aldenex.ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), heating_poly_keys.Item1, heating_poly_keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
            {
                cw.Calculate_2PipesHeating_EnergyAnalysis(ref ke, this.unitCode, heating_poly_keys.Item1, heating_poly_keys.Item2, this.HEATING_WATER_DT);
            }

            if (this.ke.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), heating_poly_keys.Item1, heating_poly_keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Air_Recovery))
            {
                cw.Calculate_Heating_EnergyAnalysis(ref ke, this.unitCode, heating_poly_keys.Item1, heating_poly_keys.Item2, this.HEATING_WATER_DT, 1, Aldenex.ChillerSelector.partLoad.OperatingMode.Air_Recovery);
            }

            // When the first part-load row has no water step, it gets the full-load flow as its
            // starting point. After the calculation, a first row at 100 % load is overwritten with
            // the full-load capacity, power and EER, so the table agrees with the main result.
            if (this.ke.Results.Cooling.PartLoadData.Count > 0 && this.ke.Results.Cooling.Status)
            {
                if (this.ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    this.ke.Results.Cooling.PartLoadData[0].WaterFlow = this.ke.Results.Cooling.WaterExchanger.Flow;
                }

                this.part_load.Calculate
                    (
                    this.unitCode, this.unitConfig.GetKey("size"), cooling_poly_keys.Item1, cooling_poly_keys.Item2,
                    this.ke.Results.Cooling.PartLoadData, this.ke.GeneralData.Cooling.Capacity, this.ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient,
                    1, this.ke.Results.Cooling.Pumps.DeepCopy(),
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling,
                    this.ke.CalculationRule
                    );

                if (this.ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    this.ke.Results.Cooling.PartLoadData[0].Capacity = this.ke.Results.Cooling.Capacity;
                    this.ke.Results.Cooling.PartLoadData[0].Power = this.ke.Results.Cooling.Power;
                    this.ke.Results.Cooling.PartLoadData[0].EER = this.ke.Results.Cooling.COP();
                }
            }

            // This runs only for application "2", where FreeCooling holds the former heating
            // results. It uses the heating step, the second water exchanger coefficient and
            // heating mode.
            if (this.ke.Results.FreeCooling.PartLoadData.Count > 0 && this.unitConfig.IsValue("application", "2") && this.ke.Results.FreeCooling.Status)
            {
                if (this.ke.Results.FreeCooling.PartLoadData[0].WaterDT == 0)
                {
                    this.ke.Results.FreeCooling.PartLoadData[0].WaterFlow = this.ke.Results.FreeCooling.WaterExchanger.Flow;
                }

                this.part_load.Calculate
                    (
                    this.unitCode, this.unitConfig.GetKey("size"), heating_poly_keys.Item1, heating_poly_keys.Item2,
                    this.ke.Results.FreeCooling.PartLoadData, this.ke.GeneralData.FreeCooling.Capacity, this.ke.GeneralData.FreeCooling.Power, this.HEATING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient2,
                    1, this.ke.Results.FreeCooling.Pumps.DeepCopy(),
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Heating,
                    this.ke.CalculationRule
                    );

                if (this.ke.Results.FreeCooling.PartLoadData[0].Load == 100)
                {
                    this.ke.Results.FreeCooling.PartLoadData[0].Capacity = this.ke.Results.FreeCooling.Capacity;
                    this.ke.Results.FreeCooling.PartLoadData[0].Power = this.ke.Results.FreeCooling.Power;
                    this.ke.Results.FreeCooling.PartLoadData[0].EER = this.ke.Results.FreeCooling.COP();
                }
            }

            // Heating here holds the recovery-based results set above, hence the recovery step,
            // the recovery exchanger coefficient and Air_Recovery mode.
            if (this.ke.Results.Heating.PartLoadData.Count > 0 && this.ke.Results.Heating.Status)
            {
                if (this.ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                {
                    this.ke.Results.Heating.PartLoadData[0].WaterFlow = this.ke.Results.Heating.WaterExchanger.Flow;
                }

                this.part_load.Calculate
                    (
                    this.unitCode, this.unitConfig.GetKey("size"), heating_poly_keys.Item1, heating_poly_keys.Item2,
                    this.ke.Results.Heating.PartLoadData, this.ke.GeneralData.Heating.Capacity, this.ke.GeneralData.Heating.Power, this.RECOVERY_WATER_DT, this.ke.GeneralData.RecoveryExchanger.Kcoefficient2,
                    1, this.ke.Results.Heating.Pumps.DeepCopy(),
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Air_Recovery,
                    this.ke.CalculationRule
                    );

                if (this.ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    this.ke.Results.Heating.PartLoadData[0].Capacity = this.ke.Results.Heating.Capacity;
                    this.ke.Results.Heating.PartLoadData[0].Power = this.ke.Results.Heating.Power;
                    this.ke.Results.Heating.PartLoadData[0].EER = this.ke.Results.Heating.COP();
                }
            }

            // Clearing the table when recovery did not solve skips the whole water-to-water
            // part-load block below.
            if (!this.ke.Results.Recovery.Status)
                this.ke.Results.Recovery.PartLoadData.Clear();
            if (this.ke.Results.Recovery.PartLoadData.Count > 0)
            {
                bool isOutOfLimits;
                List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow> partialLoadsWater = new List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow>();
                List<Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow> pLDataW_out;
                Aldenex.ChillerSelector.partLoad.AirToWaterGridRow pLDataA_out;

                // Each recovery row becomes a water-to-water row at weight 100. Its outer side is
                // fixed to the full-load cooling exchanger, and its inner side is taken from the
                // row itself plus the full-load recovery flow.
                foreach (Aldenex.ChillerSelector.partLoad.AirToWaterGridRow a_row in this.ke.Results.Recovery.PartLoadData)
                {
                    Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow w_row = new Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow();
                    w_row.Weight = 100;

                    w_row.OuterWaterIn = this.ke.Results.Cooling.WaterExchanger.InletTemperature;
                    w_row.OuterWaterOut = this.ke.Results.Cooling.WaterExchanger.OutletTemperature;
                    w_row.OuterWaterDt = this.ke.Results.Cooling.WaterExchanger.ThermalStep;
                    w_row.OuterWaterFlow = this.ke.Results.Cooling.WaterExchanger.Flow;
                    w_row.OuterFouling = this.ke.Results.Cooling.WaterExchanger.Fouling;
                    w_row.OuterGlycol = this.ke.Results.Cooling.WaterExchanger.Glycol;
                    w_row.OuterGlycolType = this.ke.Results.Cooling.WaterExchanger.GlycolType;
                    w_row.OuterDrops = this.ke.Results.Cooling.WaterExchanger.PressureDrops_no_glycol;
                    w_row.OuterHeads = this.ke.Results.Cooling.WaterExchanger.EffectivePressure;

                    w_row.Load = a_row.Load;
                    w_row.InnerWaterIn = a_row.WaterIn;
                    w_row.InnerWaterOut = a_row.WaterOut;
                    w_row.InnerWaterDt = a_row.WaterDT;
                    w_row.InnerWaterFlow = this.ke.Results.Recovery.WaterExchanger.Flow;
                    w_row.InnerFouling = a_row.Fouling;
                    w_row.InnerGlycol = a_row.Glycol;
                    w_row.InnerGlycolType = a_row.GlycolType;
                    w_row.InnerDrops = a_row.Drops;
                    w_row.InnerHeads = a_row.Heads;

                    partialLoadsWater.Add(w_row);
                }

                // The first calculation works on a deep copy with no calculation rule; its
                // capacities and powers feed only Recovery_CoolData. The second works on the
                // original rows with ke's rule and supplies the recovery table. Only the second
                // run's isOutOfLimits drives the message.
                pLDataW_out = partialLoadsWater.DeepCopy();
                this.part_load.Calculate
                    (
                        this.unitCode, this.unitConfig.GetKey("size"), heating_poly_keys.Item1, heating_poly_keys.Item2,
                        pLDataW_out, this.ke.GeneralData.Recovery.Capacity, this.ke.GeneralData.Recovery.Power, this.COOLING_WATER_DT, this.RECOVERY_WATER_DT, this.RECOVERY_WATER_OUT_MIN, out isOutOfLimits,
                        this.ke.GeneralData.WaterExchanger.Kcoefficient, this.ke.GeneralData.RecoveryExchanger.Kcoefficient2,
                        this.ke.GeneralData.CoolingCircuit.ThermalDispersion, 1,
                        this.ke.Results.Cooling.Pumps.DeepCopy(),
                        this.ke.Results.Recovery.Pumps.DeepCopy(), false,
                        Aldenex.ChillerSelector.partLoad.OperatingMode.Water_Recovery,
                        Aldenex.ChillerSelector.Calculator.CalculationRules.none
                    );

                this.part_load.Calculate
                    (
                        this.unitCode,
                        this.unitConfig.GetKey("size"),
                        heating_poly_keys.Item1, heating_poly_keys.Item2,
                        partialLoadsWater, this.ke.GeneralData.Recovery.Capacity, this.ke.GeneralData.Recovery.Power, this.COOLING_WATER_DT, this.RECOVERY_WATER_DT, this.RECOVERY_WATER_OUT_MIN, out isOutOfLimits,
                        this.ke.GeneralData.WaterExchanger.Kcoefficient, this.ke.GeneralData.RecoveryExchanger.Kcoefficient2,
                        this.ke.GeneralData.CoolingCircuit.ThermalDispersion, 1,
                        this.ke.Results.Cooling.Pumps.DeepCopy(),
                        this.ke.Results.Recovery.Pumps.DeepCopy(), false,
                        Aldenex.ChillerSelector.partLoad.OperatingMode.Water_Recovery,
                        this.ke.CalculationRule
                    );

                if (isOutOfLimits) this.ke.Messages.Add(new CalculationMessage() { @where = eCalcWhere.Heating, message = eCalcMessages.OutOfLimits });

                // The outer-side water data of the first row is used for every cooling-side row.
                // Each addition is a deep copy, so only Capacity differs between rows.
                pLDataA_out = new Aldenex.ChillerSelector.partLoad.AirToWaterGridRow();
                pLDataA_out.WaterIn = partialLoadsWater[0].OuterWaterIn;
                pLDataA_out.WaterOut = partialLoadsWater[0].OuterWaterOut;
                pLDataA_out.WaterDT = partialLoadsWater[0].OuterWaterDt;
                pLDataA_out.WaterFlow = partialLoadsWater[0].OuterWaterFlow;
                pLDataA_out.Fouling = partialLoadsWater[0].OuterFouling;
                pLDataA_out.Glycol = partialLoadsWater[0].OuterGlycol;
                pLDataA_out.GlycolType = partialLoadsWater[0].OuterGlycolType;
                pLDataA_out.Drops = partialLoadsWater[0].OuterDrops;
                pLDataA_out.Heads = partialLoadsWater[0].OuterHeads;

                this.ke.Results.Recovery_CoolData.PartLoadData.Clear();
                for (int index = 0; index < partialLoadsWater.Count; index++)
                {
                    // Example with dispersion 0.95: capacity 100, power 20 and Current 0 give 100
                    // − 19 + 0 = 81, truncated to an int.
                    pLDataA_out.Capacity = (int)(pLDataW_out[index].Capacity - pLDataW_out[index].Power * this.ke.GeneralData.CoolingCircuit.ThermalDispersion + this.ke.Results.Recovery_CoolData.Current);
                    this.ke.Results.Recovery_CoolData.PartLoadData.Add(pLDataA_out.DeepCopy());

                    // The indexes match because partialLoadsWater was built one row per recovery
                    // row, in the same order.
                    this.ke.Results.Recovery.PartLoadData[index].Load = partialLoadsWater[index].Load;
                    this.ke.Results.Recovery.PartLoadData[index].WaterIn = partialLoadsWater[index].InnerWaterIn;
                    this.ke.Results.Recovery.PartLoadData[index].WaterOut = partialLoadsWater[index].InnerWaterOut;
                    this.ke.Results.Recovery.PartLoadData[index].WaterDT = partialLoadsWater[index].InnerWaterDt;
                    this.ke.Results.Recovery.PartLoadData[index].WaterFlow = partialLoadsWater[index].InnerWaterFlow;
                    this.ke.Results.Recovery.PartLoadData[index].Fouling = partialLoadsWater[index].InnerFouling;
                    this.ke.Results.Recovery.PartLoadData[index].Glycol = partialLoadsWater[index].InnerGlycol;
                    this.ke.Results.Recovery.PartLoadData[index].GlycolType = partialLoadsWater[index].InnerGlycolType;
                    this.ke.Results.Recovery.PartLoadData[index].Drops = partialLoadsWater[index].InnerDrops;
                    this.ke.Results.Recovery.PartLoadData[index].Heads = partialLoadsWater[index].InnerHeads;

                    this.ke.Results.Recovery.PartLoadData[index].Capacity = partialLoadsWater[index].Capacity;
                    this.ke.Results.Recovery.PartLoadData[index].Cycling = partialLoadsWater[index].Cycling;
                    this.ke.Results.Recovery.PartLoadData[index].EER = partialLoadsWater[index].EER;
                    this.ke.Results.Recovery.PartLoadData[index].Power = partialLoadsWater[index].Power;
                }
            }

            // IPLV Index
            this.ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(
                                                                    this.unitCode, this.unitConfig.GetKey("size"), cooling_poly_keys.Item1, cooling_poly_keys.Item2,
                                                                    this.ke.GeneralData.Cooling.Capacity, this.ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient,
                                                                    this.ke.Results.Cooling.Pumps.DeepCopy(),
                                                                    Generic.AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// The search keys always come from cooling mode. The temperature passed depends on the
        /// polynomial type: cooling air for cooling, heating air for heating and air-mode recovery,
        /// and heating water outlet for water-mode recovery. Any other type gets NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double exch_temp;

            var keys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    exch_temp = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    exch_temp = this.ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PolivalentCapacity_AirModeRecovery:
                case ePolyType.PolivalentAbsorbed_AirModeRecovery:
                    exch_temp = this.ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PolivalentCapacity_WaterModeRecovery:
                case ePolyType.PolivalentAbsorbed_WaterModeRecovery:
                    exch_temp = this.ke.Results.Heating.WaterExchanger.OutletTemperature;
                    break;
                default:
                    exch_temp = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, temperature: exch_temp);
        }
        /// <summary>
        /// Both standby counters restart at zero on each load. A plumbing option of "00" loads no
        /// pumps for that side. Each loaded pump's maximum current is added to FLA and LRA only
        /// when these are already positive; for example, FLA 50 with two 3 A pumps gives 56. A
        /// missing pump match adds a message that cannot be cleared.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            rec_standby_pumps = 0;
            if (!this.unitConfig.IsValue("plumbing", "00"))
            {
                this.ke.Results.Cooling.Pumps = Generic.LoadPumpList(this.unitCode, null, null, null, this.unitConfig.GetKey("plumbing"), this.unitVolt);
                // Heating gets its own copy of the cooling pumps, so later changes to one list do
                // not affect the other.
                this.ke.Results.Heating.Pumps = this.ke.Results.Cooling.Pumps.DeepCopy();

                if (this.unitConfig.GetKey("plumbing").StartsWith("D"))
                {
                    // Dual pump systems
                    standby_pumps = this.ke.Results.Cooling.Pumps.Count;
                }

                foreach (var pump in this.ke.Results.Cooling.Pumps)
                {
                    if (this.ke.GeneralData.Electrics.FLA > 0) this.ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                    if (this.ke.GeneralData.Electrics.LRA > 0) this.ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }

                if (!this.ke.Results.hasPumps())
                {
                    this.ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
                }
            }

            if (!this.unitConfig.IsValue("rec_plumbing", "00"))
            {
                this.ke.Results.Recovery.Pumps = Generic.LoadPumpList(this.unitCode, null, null, null, this.unitConfig.GetKey("rec_plumbing"), this.unitVolt);
                // Recovery standby pumps are counted for options starting with "S", while main
                // plumbing counts them for options starting with "D".
                if (this.unitConfig.GetKey("rec_plumbing").StartsWith("S"))
                {
                    rec_standby_pumps = this.ke.Results.Recovery.Pumps.Count;
                }

                foreach (var pump in this.ke.Results.Recovery.Pumps)
                {
                    if (this.ke.GeneralData.Electrics.FLA > 0)
                    {
                        this.ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                    }
                    if (this.ke.GeneralData.Electrics.LRA > 0)
                    {
                        this.ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                    }
                }

                if (!this.ke.Results.hasPumps())
                {
                    this.ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
                }
            }
        }
        /// <summary>
        /// Envelopes are keyed by size and by the same version/fan_group composite key used for
        /// cooling data in LoadValues, so they follow the current engine configuration.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(this.unitCode, 
                this.unitConfig.GetKey("size"), 
                BuildDbVersion(this.unitConfig.GetKey("version"), 
                this.unitConfig.GetKey("fan_group")), 
                operationMode, eCalcWhere.None);
        }
    }
}
