/*
 * Builds selection data for one reversible air-to-water heat pump family on a 220 V supply. Init
 * binds a configuration engine and sets the operating limits and reference conditions, and it must
 * run before anything else. GetUnitData then loads catalogue values for the chosen commercial code
 * into the cached data set ke. It runs the cooling and heating calculations, after which
 * TechnicalDocument and GetNotes report from ke and the DCPXon flag. GetAvailableUnits separately
 * lists every size and plumbing combination that the engine accepts for a requested capacity.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static Aldenex.ChillerSelector.partLoad;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;

namespace Selection.air_to_water
{
    internal class ANK_1702_60HZ_HP : _Base
    {
        /// <summary>
        /// Supply voltage used to pick pumps and to run the calculation; GetUnitData sets it to 220
        /// each time it reloads a code.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Nominal voltage that AirToWater compares with unitVolt; also set to 220 on each reload.
        /// </summary>
        private int nominalVolt;

        private eSelectionType selType;

        /// <summary>
        /// Builds a private engine from the unit code, so isEngineLinked is false and later calls
        /// may overwrite its commercial code. Only Checking selections bind the engine to matches.
        /// The ".NA" suffix is removed from unitCode, which is the key for every catalogue lookup
        /// below.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Reuses an engine owned by the caller, so isEngineLinked is true and the methods below
        /// never set its commercial code. The selection type is derived back from the engine's
        /// BindToMatches flag.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Fixes the allowed ranges and the reference points in °C. Those reference points become
        /// ke's reference conditions and the inputs for calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 45;

            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5.56;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;

            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Commercial code whose data is cached in ke; an empty value forces the next GetUnitData
        /// call to reload.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Loads and calculates the unit for unitDS.CommercialCode and hands the result back
        /// through unitDS. It returns false on a parsing or loading failure, on calculation
        /// messages in the cached path, or when the messages hold errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last call: catalogue data is not reloaded. The cached set and the
            // caller's data are reconciled through ClearAndCopyDataButKeepingPumps before
            // recalculating.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // New code: ke takes over the caller's data set and the code is remembered before
                // any loading, so every failure below must clear oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                ke.UnitSize = unitConfig.GetKey("size");
                // An unparseable code must not stay cached, or the next call with the same code
                // would skip loading and calculate on stale data.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();

                unitVolt = 220;
                nominalVolt = 220;

                // The plumbing key is the only selector passed, and it fills the same three
                // positions; every other key is empty.
                if (!ke.LoadValues(string.Empty, string.Empty, unitConfig.GetKey("plumbing"), string.Empty, string.Empty, string.Empty,
                                   unitConfig.GetKey("plumbing"), string.Empty,
                                   unitConfig.GetKey("plumbing"), string.Empty))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Cooling water enters warmer than it leaves: 6.67 + 5.56 gives 12.23 °C in and
                // 6.67 °C out at 35 °C air.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // Heating wet bulb is taken one degree below dry bulb, so 7 °C dry gives 6 °C wet.
                // The water enters at 45 − 5.56 = 39.44 °C.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Picks "FrontFans_Two.jpg" when the technical space is empty and
                // "FrontFans_Two_SP.jpg" otherwise.
                ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                loadPlumbingData();
            }

            // With CalculateToo false only the loaded data, or in the cached path the unchanged
            // ke, is returned, and no performance is calculated.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Operating weight adds the water content, truncated to an integer, to the empty
            // weight. It is set only when both values are positive, otherwise it keeps what was
            // loaded.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Both operating modes get the same keys: the engine's "model" key and an empty second
        /// key. An unbound engine or an unparseable code yields two empty strings.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            var searchKeys1 = unitConfig.GetKey("model");
            var searchKeys2 = string.Empty;

            return Tuple.Create(searchKeys1, searchKeys2);
        }

        /// <summary>
        /// Envelopes come from this family's own table only when the engine's code equals the
        /// requested one. A linked engine set to another code falls back to the base class.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Nothing is offered unless the search asks for an air heat pump in the standard version.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var list = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return list;
            }

            if (!searchedKeys.Contains("version-standard"))
            {
                return list;
            }

            // A range of (0, 0) is passed when no capacity is asked for that mode.
            Tuple<int, int> searchedCoolingCapacityRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                searchedCoolingCapacityRange = new Tuple<int, int>(
                        referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                        referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }

            Tuple<int, int> searchedHeatingCapacityRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                searchedHeatingCapacityRange = new Tuple<int, int>(
                        referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                        referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));
            }

            var sizes = FindUnitRange(unitCode, null, searchedCoolingCapacityRange, searchedHeatingCapacityRange);
            if (sizes == null || sizes.Rows.Count == 0)
            {
                return list;
            }

            // The chosen options array is rewritten in place for each candidate: position 0 takes
            // the size and the plumbing position takes each plumbing option in turn.
            var key_val = unitConfig.GetChosenOptions();
            foreach (DataRow size in sizes.Rows)
            {
                key_val[0] = size["Size"].ToString();
                foreach (var plumb in unitConfig.GetKeyOptionList("plumbing"))
                {
                    key_val[unitConfig.GetKeyIndex("plumbing")] = plumb;
                    // Only combinations the engine accepts are listed. Each entry pairs the unit
                    // code with the unit name followed by all option values joined without
                    // separators.
                    if (!unitConfig.CheckConfiguration(key_val))
                    {
                        continue;
                    }

                    list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", key_val.ToArray())));
                }
            }

            return list;
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. It reports the last calculated cooling and
        /// heating points together with circuit, fan, connection and hydronic kit data.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = default(string))
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            return zentaVio.Generic.GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                DCPXon,
                DCPXon,
                false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Only the warning list carries content: one note when the last calculation turned on
        /// DCPX, and an empty list before any calculation.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = default(string))
        {
            var list = new List<baseElement>();
            if (ke == null)
            {
                return list;
            }

            if (warningOnly)
            {
                if (DCPXon)
                {
                    list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return list;
        }

        /// <summary>
        /// Runs the full-load calculation for both modes from the nominal catalogue values and
        /// polynomials. It then fills IPLV and, unless the mode is AHRI365, recalculates the
        /// part-load points.
        /// </summary>
        private void calcWorkingModes()
        {
            var coolingMode = new UnitInfo()
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,

                Air_temperature = COOLING_AIR,
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(eCalcWhere.Cooling)
            };

            // Heating uses the second exchanger coefficient Kcoefficient2 but shares the cooling
            // flow limits.
            var heatingMode = new UnitInfo()
            {
                Capacity = ke.GeneralData.Heating.Capacity,
                Power = ke.GeneralData.Heating.Power,
                Current = ke.GeneralData.Heating.Current,

                Air_temperature = HEATING_AIR,
                WaterOut_temperature = HEATING_WATER_OUT,
                DT = HEATING_WATER_DT,
                DT_min = HEATING_WATER_DT_MIN,
                DT_max = HEATING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(ePolyType.HeatingCapacity),
                coeff_power = loadPolyData(ePolyType.HeatingAbsorbed),
                envelopes = loadEnvelopes(eCalcWhere.Heating)
            };

            // Only cooling and heating models are given; the two null slots are passed empty. The
            // DCPX state and messages are read back after Run, so GetNotes and TechnicalDocument
            // depend on this call.
            var ahri = new AirToWater(coolingMode, null, heatingMode, null, nominalVolt, unitVolt, ke.CalculationRule);
            ahri.SkipStatusOnErrors = this.SkipStatusOnErrors;
            ahri.Run(ke);
            this.DCPXon = ahri.IsDCPactive;
            ke.Messages.AddRange(ahri.Messages);

            // IPLV is set before the AHRI365 early return, so it is filled in every calculation
            // mode.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio(0);
            if (this.CalculationMode == SelectionCalculationMode.AHRI365) return;
            var polyData4Partload = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            var coolingPolynomialSearch = polyData4Partload.Item1;
            // The first part-load point is overwritten with the nominal full-load capacity and
            // power before the rest are computed. The pump list passed is the result of DeepCopy
            // rather than the list itself.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), coolingPolynomialSearch, polyData4Partload.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling);
            }

            polyData4Partload = PolynomialSearchKeys(OperatingMode.Heating, unitConfig.CommercialCode);
            var heatingPolynomialSearch = polyData4Partload.Item1;
            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), heatingPolynomialSearch, polyData4Partload.Item2, ke.Results.Heating.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient2, ke.Results.Heating.Pumps.DeepCopy(), OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Selects polynomial coefficients for the unit size and the given curve type. The air
        /// dry-bulb temperature already held in ke's results goes in as the variable, and any
        /// unlisted type gets NaN. The search keys are always requested for cooling, which gives
        /// the same result as heating.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var searchKeys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

            double d1;
            switch (unitType)
            {
                default:
                    d1 = double.NaN;
                    break;

                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    d1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    d1 = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    d1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, d1);
        }

        /// <summary>
        /// A plumbing value of "°" means no pump is fitted, so the pump lists are left as they are.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating receives DeepCopy of the cooling pump list rather than the same list object.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // A non-clearable PumpMissedMatch message is added when the plumbing code loads no
            // pump.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Envelopes are looked up by unit code and size only; the third key is always empty.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, operationMode);
        }

        /// <summary>
        /// Reads a generic diagram for the size and plumbing and returns the value at index type.
        /// ElementAt throws when the diagram has fewer values.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("plumbing"), "0", "0").ElementAt(type);
        }
    }
}
