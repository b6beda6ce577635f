/*
 * Configures and calculates a glycol-free, air-condensed chiller range with free cooling on top of
 * _Base. Either Init overload stores a configuration engine and calls Setup, which fixes the
 * temperature limits and a table of thermostatic valves keyed by application option. GetUnitData
 * loads the unit tables once per commercial code, caches them by that code and applies weight, gas
 * and glycol rules. When asked, it runs calcWorkingModes, which feeds polynomials and envelopes
 * into the AirToWater calculation and the optional part-load analysis. Envelopes are cut at the
 * valve slicers, and for free cooling a fixed envelope is built from the Setup limits; these
 * envelopes also bound the temperature controls and filter GetAvailableUnits. TechnicalDocument
 * reads the state left by the last calculation.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Aldenex;
using Aldenex.ChillerSelector;
using zentaVio;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;
using valnoLio;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps the limits, the valve table and the loaded unit data between calls; every public entry
    /// point assumes one of the Init overloads has already run, since unitConfig and Setup are only
    /// reached from there.
    /// </summary>
    class NSM_1505_GF : _Base
    {
        /// <summary>
        /// Set from the power_supply key in GetUnitData and passed with nominalVolt to the
        /// AirToWater calculation; it stays 0 until a unit has been loaded.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes the temperature controls take their limits from the loaded envelopes and
        /// valve slicers instead of the fixed Setup values.
        /// </summary>
        Generic.eSelectionType selType;                                 
        /// <summary>
        /// Gas type as loaded from data, kept so that the R513A substitution for hasOptionalXP10
        /// can be undone on later calls with the same commercial code.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes standardGasType;

        /// <summary>
        /// Commercial code whose data is currently loaded; an empty value means nothing valid is
        /// cached, so the next GetUnitData call reloads.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// One entry per application option; each gives the outlet water temperatures at which
        /// envelopes are split and the envelope part that is kept.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The .UE suffix is removed only from unitCode, which keys the database lookups, while
            // the engine receives the full code.
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches.
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            // Not linked means this class owns the engine and writes each incoming commercial code
            // into it before reading keys.
            this.isEngineLinked = false;
            this.Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            // The selection type is inferred from BindToMatches, the reverse of the mapping in the
            // other overload.
            this.selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Standard);
            this.unitConfig = engine;
            // Linked means the engine is driven from outside, so the methods here never overwrite
            // its commercial code.
            this.isEngineLinked = true;
            this.Setup();
        }

        /// <summary>
        /// Called by both Init overloads; all temperatures are in °C and the ΔT values in K.
        /// </summary>
        private void Setup()
        {
            this.part_load = new Aldenex.ChillerSelector.partLoad();
            this.COOLING_AIR_MIN = -20;
            this.COOLING_AIR_MAX = 50;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = -6;
            this.COOLING_WATER_OUT_MAX = 18;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3.5;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;
            // The free-cooling inlet range is derived from the cooling range: -6 + 3.5 = -2.5 up
            // to 18 + 10 = 28, which makes FREECOOLING_AIR_MAX 28 - 2 = 26.
            this.FREECOOLING_WATER_IN_MIN = (COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN);
            this.FREECOOLING_WATER_IN_MAX = (COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX);
            this.FREECOOLING_AIR_MIN = -20;
            this.FREECOOLING_AIR_MAX = (FREECOOLING_WATER_IN_MAX - 2);
            this.FREECOOLING_AIR = 2;
            this.FREECOOLING_GLYCOLFREE_GLYCOL = 30;
            // The glycol-free side percentage equals the free-cooling glycol default of 30.
            this.GlycolFreeSidePercentage = this.FREECOOLING_GLYCOLFREE_GLYCOL;
            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.GlycolFree;
            // The first valve has two slicers, 4 and 15; the others split at 4 and keep envelope
            // part 1 (X) or 0 (Y, Z), which matches UpdateCoolTWout using 4 as a lower limit for X
            // and as an upper limit for Y and Z.
            this.tValves.Add(new ThermostaticValve("°", new double[] { 4.0, 15.0}, 1));
            this.tValves.Add(new ThermostaticValve("X", 4.0, 1));
            this.tValves.Add(new ThermostaticValve("Y", 4.0, 0));
            this.tValves.Add(new ThermostaticValve("Z", 4.0, 0));
        }

        /// <summary>
        /// Loads data only when the commercial code changes; for the same code it copies from the
        /// cache when CalculateToo is set, or leaves ke untouched otherwise. After that, every call
        /// reapplies the glycol, gas-type and working-weight rules before assigning ke to unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            Boolean res;

            if (oldComCode != unitDS.CommercialCode)
            {
                ke = unitDS;
                // Cleared before loading so that an early return on a parsing or load failure
                // leaves no code marked as cached.
                this.oldComCode = string.Empty;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse ends the call before any data is cleared or
                // loaded.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return (false);

                ke.ClearData();
                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                // Maps the supply option to the unit voltage, while the nominal voltage is 400 in
                // every case: option 2 or 4 gives 230 against 400, option 5 or 9 gives 500, and
                // any other option gives 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        this.unitVolt = 230;
                        this.nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        this.unitVolt = 500;
                        this.nominalVolt = 400;
                        break;
                    default:
                        this.unitVolt = 400;
                        this.nominalVolt = 400;
                        break;
                }

                // Most tables are keyed by model plus version; the second one also includes the
                // fan group, and two are passed empty.
                res = ke.LoadValues(
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                    string.Empty,
                    string.Empty,
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                    BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") })
                  );

                if (res == false)
                    return (false);

                // Set only after a successful load, so that later calls with this code take the
                // cached path.
                this.oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                // The reference inlet temperature is the outlet plus the default ΔT: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = (this.COOLING_WATER_OUT + this.COOLING_WATER_DT);
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = this.FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = this.FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = this.FREECOOLING_WATER_IN;
                this.standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // Example: 12 air exchangers with an empty technical space give VBlock_QEi.jpg,
                // while 8 exchangers with a filled space give VBlock_QEe_SP.jpg.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                    (ke.GeneralData.Cooling.AirExchanger.Number > 10) ? "i" : "e",
                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"
                  );

                // For coil options R, S and V, the weights and the refrigerant and oil charges are
                // blanked; the zero empty weight also stops the working weight from being
                // recomputed further down.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group J blanks both weights as well, but leaves the charges.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // vfd
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            else if (CalculateToo)
            {
                // Same code as cached: an owned engine is re-pointed, then
                // ClearAndCopyDataButKeepingPumps runs with ke by reference, and any message left
                // on ke ends the call and is handed back on unitDS.
                if (!this.isEngineLinked) this.unitConfig.CommercialCode = unitDS.CommercialCode;
                unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                if (ke.Messages.Count > 0)
                {
                    unitDS.Messages = ke.Messages;
                    return (false);
                }
            }

            // Solo qui perchè le versioni sono diverse da quelle della grandezza tutto glicole
            this.ke.Results.Cooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            // Glycol is zeroed in both modes on every call, whether the data was cached or not.
            this.ke.Results.Cooling.WaterExchanger.Glycol = 0;
            this.ke.Results.FreeCooling.WaterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
            this.ke.Results.FreeCooling.WaterExchanger.Glycol = 0;

            // The gas type is set on every call from hasOptionalXP10, so turning the option off
            // restores the loaded gas.
            if (this.hasOptionalXP10)
                this.ke.GeneralData.CoolingCircuit.GasType = Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes.R513A;
            else
                this.ke.GeneralData.CoolingCircuit.GasType = this.standardGasType;

            // Without CalculateToo, only the loaded data and the adjustments above are returned.
            if (CalculateToo)
                this.calcWorkingModes();


            // Working weight is the empty weight plus the truncated water content, e.g. 1500 +
            // 120.7 gives 1620; it is skipped when either value is zero.
            if ((ke.GeneralData.Weight_empty > 0) && (ke.GeneralData.WaterExchanger.Content > 0))
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

            // The call reports success when ke.Messages.HasErrors() is false.
            unitDS = ke;
            return (ke.Messages.HasErrors() == false);
        }

        /// <summary>
        /// Supplies the model and version keys used for polynomial, part-load and IPLV lookups, or
        /// two empty strings when not initialised or when an owned engine cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if ((this.unitCode == null) || (this.unitConfig == null))
                return (new Tuple<string, string>(string.Empty, string.Empty));

            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return (new Tuple<string, string>(string.Empty, string.Empty));
            }

            string keySec;
            string keyPri = this.unitConfig.GetKey("model");
            keySec = this.unitConfig.GetKey("version");

            return (new Tuple<string, string>(keyPri, keySec));
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercial_code;

            // Expects at least two controls: index 0 holds the cooling air temperature and index 1
            // the cooling water outlet temperature.
            this.UpdateCoolTBS(ctrls[0]);
            this.UpdateCoolTWout(ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            // The class's own envelopes, with valve splitting and the built free-cooling envelope,
            // are used only when the engine holds the requested code; otherwise base answers
            // without the extra parameters.
            if (this.unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns the code and name of each configuration whose size, model and version come from
        /// the capacity search, that passes the engine's configuration check, and whose cooling
        /// envelope covers the requested outlet temperature.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> fanGroupsPossible = new List<string>() { "B", "G" };
            List<string> fanGroups = new List<string>();
            List<string> unitVersions = new List<string>();
            Tuple<int, int> coolCapRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> freeCCapRange = new Tuple<int, int>(0, 0);

            // Results come only from searches that include air_freecooling and at least one of the
            // two version keys.
            if (!searchedKeys.Contains("air_freecooling"))
                return (results);

            if (searchedKeys.Contains("version-highefficiency"))
                unitVersions.AddRange(new string[] { "A", "U" });
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                unitVersions.AddRange(new string[] { "E", "N" });

            if (unitVersions.Count == 0)
                return (results);

            // Each of the fan groups B and G is paired with every chosen version, giving up to 2 ×
            // 4 = 8 search keys.
            for (int f = 0; f < fanGroupsPossible.Count; f++)
                for (int v = 0; v < unitVersions.Count; v++)
                    fanGroups.Add(BuildDbVersion(new string[] { fanGroupsPossible[f], unitVersions[v] }));

            // With nothing asked, the range stays (0, 0); otherwise it is the asked capacity
            // widened by the tolerance percentage on both sides.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                coolCapRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                    );

            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                freeCCapRange = new Tuple<int, int>(
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)
                    );

            dt = Generic.FindUnitRange(unitCode, fanGroups.ToArray(), coolCapRange, null, freeCCapRange);

            if ((dt == null) || (dt.Rows.Count == 0))
                return (results);

            // The chosen option list serves as a scratch configuration, overwritten for each
            // candidate; index 0 holds the size.
            List<string> configuration = this.unitConfig.GetChosenOptions();
            bool added = false;
            foreach (DataRow r in dt.Rows)
            {
                // The Version column holds model and version separated by a space, and only the
                // first two parts are used.
                string[] version = r["Version"].ToString().Split(' ');
                configuration[0] = r["Size"].ToString();
                configuration[this.unitConfig.GetKeyIndex("model")] = version[0];
                configuration[this.unitConfig.GetKeyIndex("version")] = version[1];

                foreach (string fg in this.unitConfig.GetKeyOptionList("fan_group"))
                {
                    // added is reset for each fan group, so each row yields at most one entry per
                    // fan group, taken from the first application that fits.
                    added = false;
                    configuration[this.unitConfig.GetKeyIndex("fan_group")] = fg;

                    foreach (string appl in this.unitConfig.GetKeyOptionList("application"))
                    {
                        if (added) break;
                        configuration[this.unitConfig.GetKeyIndex("application")] = appl;

                        if (unitConfig.CheckConfiguration(configuration))
                        {
                            // Fit test: the cooling envelope for this candidate, split by its
                            // application's valve, must contain the reference outlet temperature
                            // on its X axis.
                            if (this.loadEnvelopes(
                                configuration[this.unitConfig.GetKeyIndex("size")],
                                BuildDbVersion(new string[] { configuration[this.unitConfig.GetKeyIndex("model")],
                                    configuration[this.unitConfig.GetKeyIndex("version")], configuration[this.unitConfig.GetKeyIndex("fan_group")]}),
                                configuration[this.unitConfig.GetKeyIndex("application")],
                                Generic.eCalcWhere.Cooling
                                    ).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // The name is the unit name followed by all options joined with no
                                // separator.
                                results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configuration.ToArray())));
                                added=true;
                            }
                        }
                    }
                }
            }
            return (results);
        }

        public override bool hasFanSpeedControl()
        {
            // Fan speed control is reported for fan group J or for version E or N.
            return (this.unitConfig.IsValue("fan_group", "J") || this.unitConfig.IsValue("version", "E") || this.unitConfig.IsValue("version", "N"));
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null before any unit data exists.
            if ((ke == null) || (unitConfig == null))
                return (null);

            // DCPXon is set by calcWorkingModes, so these flags follow the last calculation.
            // can_powerfactor needs no fan group J and either DCPXon or version E or N; can_soft
            // needs DCPXon with none of J, E or N.
            bool can_powerfactor = (this.unitConfig.IsValue("fan_group", "J") == false)
                                    && (this.DCPXon || this.unitConfig.IsValue("version", "E") || this.unitConfig.IsValue("version", "N"));

            bool can_soft = this.DCPXon && ((this.unitConfig.IsValue("fan_group", "J") == false) && (this.unitConfig.IsValue("version", "E") == false)
                                            && (this.unitConfig.IsValue("version", "N") == false));


            return (Generic.GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                can_powerfactor,
                can_soft,
                this.hasOptionalXP10,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity,
                ke.Results.FreeCooling.AirExchanger.DryTemperature,
                ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                this.mSystem_converter)
                );
        }

        /// <summary>
        /// Limits the air temperature control; the value is rounded to 5 decimals for the
        /// comparison, and an out-of-range value goes back to the default of 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = this.COOLING_AIR_MIN;
            double max = this.COOLING_AIR_MAX;
            double def = this.COOLING_AIR;
            double temp = Math.Round(tbox.value, 5);

            // For Checking, the limits are the lowest minimum and the highest maximum Y over all
            // cooling envelopes.
            if (this.selType == Generic.eSelectionType.Checking)
            {
                var env = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = env.Min(envelope => envelope.MinY());
                max = env.Max(envelope => envelope.MaxY());
            }

            if (temp < min || temp > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Limits the outlet water control to -6..18 with a default of 7; for Checking, the valve
        /// slicers of the current application override these limits.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = this.COOLING_WATER_OUT_MIN;
            double max = this.COOLING_WATER_OUT_MAX;
            double def = this.COOLING_WATER_OUT;
            double temp = Math.Round(tbox.value, 5);

            // Under Checking, any application other than °, Y and Z, such as X, only raises the
            // minimum to 4 and keeps 18 as the maximum.
            if (this.selType == Generic.eSelectionType.Checking)
            {
                this.loadEnvelopes(Generic.eCalcWhere.Cooling);

                // Example: application ° gives 4 to 15, so a value of 18 is reset to 7.
                if (this.unitConfig.IsValue("application", "°"))
                {
                    min = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[0];
                    max = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[1];
                }
                else if (this.unitConfig.IsValue("application", "Y") | this.unitConfig.IsValue("application", "Z"))
                {
                    // For Y and Z the slicer is the upper limit and also the default, giving -6 to
                    // 4 with a default of 4.
                    max = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[0];
                    def = max;
                }
                else
                    min = this.tValves.Find(this.unitConfig.GetKey("application")).Slicers[0];
            }

            if (temp < min || temp > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Runs the full-load cooling and free-cooling calculation on ke, then in Full mode adds
        /// the part-load table, the free-cooling energy analysis and IPLV. It must run before
        /// TechnicalDocument, which reads DCPXon.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater awc;
            AirToWater.UnitInfo coolingInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo freecoolingInfo = new AirToWater.UnitInfo();
            // Fixed at 1.0 and passed to every energy-analysis call below.
            double extProtPerc = 1.0;

            coolingInfo.WaterOut_temperature = this.COOLING_WATER_OUT;
            coolingInfo.DT = this.COOLING_WATER_DT;
            coolingInfo.DT_min = this.COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = this.COOLING_WATER_DT_MAX;
            coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = this.COOLING_AIR;
            // Cooling polynomials are looked up at the air exchanger dry temperature already held
            // in the results, so that value must be set before this call.
            coolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
            freecoolingInfo.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freecoolingInfo.Power = ke.GeneralData.FreeCooling.Power;
            freecoolingInfo.Air_temperature = FREECOOLING_AIR;
            // Free cooling uses the default free-cooling inlet temperature as its water
            // temperature.
            freecoolingInfo.WaterOut_temperature = FREECOOLING_WATER_IN;
            freecoolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            freecoolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_GlycolFree);
            freecoolingInfo.envelopes = this.loadEnvelopes(Generic.eCalcWhere.FreeCooling);


            // The 30% glycol-free side percentage and the voltages set in GetUnitData are passed
            // to the calculator.
            awc = new AirToWater(coolingInfo, freecoolingInfo, null, null,
                this.GlycolFreeSidePercentage,
                0,
                this.nominalVolt,
                this.unitVolt,
                this.ke.CalculationRule);

            awc.IsVBlock = true;
            awc.HasOptionalXP10 = hasOptionalXP10;
            awc.SkipStatusOnErrors = SkipStatusOnErrors;
            awc.Run(ke);
            // Saved for TechnicalDocument's power-factor and can_soft flags.
            this.DCPXon = awc.IsDCPactive;
            ke.Messages.AddRange(awc.Messages);


            #region ************** ENERGY ANALYSIS - PART LOAD TABLE

            // Everything below runs only in Full calculation mode.
            if (CalculationMode == SelectionCalculationMode.Full)
            {
                Tuple<string, string> kCM = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                // The cooling energy analysis needs a valid cooling status and part-load support
                // for this size and these keys.
                if (ke.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), kCM.Item1, kCM.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
                    awc.Calculate_Cooling_EnergyAnalysis(ref ke, this.unitCode, kCM.Item1, kCM.Item2, this.COOLING_WATER_DT, extProtPerc, ke.Results.Cooling.WaterExchanger.InletTemperature);

                this.part_load.hasOptionalXP10 = hasOptionalXP10;

                if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
                {
                    // A first row with zero water ΔT takes the full-load water flow.
                    if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                        ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                    this.part_load.Calculate(
                        unitCode,
                        unitConfig.GetKey("size"),
                        kCM.Item1,
                        kCM.Item2,
                        ke.Results.Cooling.PartLoadData,
                        ke.GeneralData.Cooling.Capacity,
                        ke.GeneralData.Cooling.Power,
                        this.COOLING_WATER_DT,
                        ke.GeneralData.WaterExchanger.Kcoefficient,
                        extProtPerc,
                        ke.Results.Cooling.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Cooling,
                        ke.CalculationRule);

                    // A first row at 100% load is overwritten with the full-load capacity, power
                    // and COP, so the table matches the main results.
                    if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                    {
                        ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                        ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                        ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                    }
                }

                // The free-cooling energy analysis needs a valid free-cooling status and uses both
                // info blocks plus the voltages.
                if (ke.Results.FreeCooling.Status)
                    awc.Calculate_FreeCooling_EnergyAnalysis(ref ke, this.unitCode, kCM.Item1, kCM.Item2,
                        this.COOLING_WATER_DT, extProtPerc, freecoolingInfo, coolingInfo, this.nominalVolt, this.unitVolt);

                // IPLV is computed in Full mode even when the cooling status is false.
                ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(unitCode, unitConfig.GetKey("size"), kCM.Item1, kCM.Item2,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);

            }
            #endregion
        }

        /// <summary>
        /// Fetches polynomial coefficients for the current size and model and version keys; cooling
        /// types use the current dry air temperature, free cooling uses 0, and any other type uses
        /// NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            Tuple<string, string> kCM = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double temp = double.NaN;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed: temp = ke.Results.Cooling.AirExchanger.DryTemperature; break;
                case Generic.ePolyType.FreeCoolingCapacity_GlycolFree: temp = 0; break;
            }

            return LoadPolynomial(
                unitCode,
                unitConfig.GetKey("size"),
                kCM.Item1,
                kCM.Item2,
                unitType,
                0,
                temp,
                0);
        }

        /// <summary>
        /// Envelopes for the unit as currently configured in the engine.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return (loadEnvelopes(
                unitConfig.GetKey("size"),
                BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
                unitConfig.GetKey("application"),
                operationMode));
        }

        /// <summary>
        /// Always loads the cooling envelopes from data, whatever the mode, and splits each one at
        /// the slicers of the application's valve.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode)
        {
            var functionResult = LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);
            ThermostaticValve ValveSlicers = this.tValves.Find(unitApplication);

            foreach (var e in functionResult)
                e.SplitFromXvalue(ValveSlicers.Slicers, ValveSlicers.EnvelopeIndex);

            // For free cooling, the loaded envelopes are replaced by one built quadrilateral; with
            // the Setup limits its corners are (-2.5, -20), (-2.5, -4.5), (28, 26) and (28, -20),
            // with water inlet first and air second.
            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                Envelope e = null;
                e = new Envelope();
                e.Add((float)this.FREECOOLING_WATER_IN_MIN, (float)this.FREECOOLING_AIR_MIN);
                e.Add((float)this.FREECOOLING_WATER_IN_MIN, (float)(this.FREECOOLING_WATER_IN_MIN - 2));
                e.Add((float)this.FREECOOLING_WATER_IN_MAX, (float)this.FREECOOLING_AIR_MAX);
                e.Add((float)this.FREECOOLING_WATER_IN_MAX, (float)this.FREECOOLING_AIR_MIN);
                e.LocalizationTag = "std";
                e.Type = Envelope.EnvelopeType.Standard;

                // Y and Z split it at the standard cooling envelope's maximum X plus 10 and keep
                // part 0; the others split it at the minimum X plus 3.5 and keep part 1, so a
                // minimum X of 4 gives 7.5.
                if (unitConfig != null)
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        e.SplitFromXvalue(functionResult.Find(x => x.Type == Envelope.EnvelopeType.Standard).MaxX()
                            + this.COOLING_WATER_DT_MAX, 0);
                    else
                        e.SplitFromXvalue(functionResult.Find(x => x.Type == Envelope.EnvelopeType.Standard).MinX()
                            + this.COOLING_WATER_DT_MIN, 1);

                // The returned list holds only the built envelope, added for free cooling.
                functionResult.Clear();
                functionResult.Add(e, Generic.eCalcWhere.FreeCooling);
            }

            return (functionResult);
        }
    }
}
