/*
 * Models one reversible air-to-water heat pump for a chiller selector: an Init overload either
 * builds its own ConfigEngine from a commercial code or links an existing engine, and then Setup
 * fixes the operating limits and reference conditions. GetUnitData loads the unit's data into the
 * cached ke only when the commercial code changes, and fills reference temperatures, drawing name
 * and pumps. When asked, it then calls calcWorkingModes, which runs an AirToWater calculation from
 * full-load performance tables and envelopes and replaces results at fixed rating points with
 * declared data. The other overrides read the same unitConfig and ke state, so Init must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using zentaVio;
using PageDocument;
using static PageDocument.Document;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit model whose size-dependent data is looked up through unitCode and the "size" key of
    /// unitConfig.
    /// </summary>
    internal class HMI_2511L_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data ke currently holds; it starts empty, and GetUnitData skips
        /// reloading while the incoming code matches it.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set to 400 on every reload; also passed to the pump lookup and, with nominalVolt, to
        /// AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The twin suffix is stripped only for unitCode, used in database lookups, while the
            // engine is built from the full unit_code.
            unitCode = ConfigHelpers.RemoveTwinSuffix(unit_code);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only when checking an existing unit, not when selecting one.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // False means this instance owns the engine, so GetUnitData and GetEnvelopes may set
            // its CommercialCode themselves.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = ConfigHelpers.RemoveTwinSuffix(engine.UnitCode);
            // Rebuilds selType from BindToMatches, the reverse of the rule the other overload
            // applies.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Fixes limits and default reference points; for example cooling water in is 7 + 5 = 12 °C
        /// and heating water in is 45 - 5 = 40 °C when GetUnitData uses them.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -15.0;
            COOLING_AIR_MAX = 48.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = 5.0;
            COOLING_WATER_OUT_MAX = 25.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            HEATING_AIR_MIN = -25.0;
            HEATING_AIR_MAX = 35.0;
            HEATING_AIR = 7.0;
            HEATING_WATER_OUT_MIN = 20.0;
            HEATING_WATER_OUT_MAX = 65.0;
            HEATING_WATER_OUT = 45.0;
            HEATING_WATER_DT_MIN = 3.0;
            HEATING_WATER_DT_MAX = 10.0;
            HEATING_WATER_DT = 5.0;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load, so the unit data is not parsed again.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // When calculating, ClearAndCopyDataButKeepingPumps is called on unitDS with
                    // ke by reference, and any message left in ke stops the method before
                    // calcWorkingModes runs.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        // Purtroppo non posso ragionare sulla plumbing, comunque ci salviamo il riferimento all'unità
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke and unitDS are the same object, and oldComCode already holds the
                // new code. That happens before parsing, so each early return below clears it
                // again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The size key is read after the commercial code is set, so a code the engine
                // cannot parse is caught here through its message type.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // The old data is cleared before the rates and voltages are written, so nothing
                // from the previously loaded code survives.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;

                // A failed load returns false with oldComCode cleared, so the next call with the
                // same code tries the full load again.
                if (!ke.LoadValues("", "", "", "", "", "", "", "", "", ""))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Inizializzo dimensioni
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // Heating wet bulb is taken as one degree below dry bulb, e.g. 7 °C gives 6 °C.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = (HEATING_WATER_OUT - HEATING_WATER_DT);
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // The "_SP" suffix is added only when the technical space is not empty.
                ke.GeneralData.Dimensions.DrawingName = $"FrontFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                loadPlumbingData();

                // Low-heat certification is cleared on the main energy data and on every extra.
                ke.EnergyData.IsLowHeatCertified = false;
                foreach (var e in ke.EnergyData.Extras)
                {
                    e.IsLowHeatCertified = false;
                }
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Working weight is empty weight plus water content truncated to an int, e.g. 500 +
            // 12.7 gives 512; it is set only when both values are positive.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0.0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
            }

            unitDS = ke;
            // Only errors make the result false; warnings and other messages still return true.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Part load is refused even though Setup creates a partLoad object.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // An owned engine is switched to the requested code; a linked engine is used only if
            // it already holds that code, otherwise the base class answers.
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
        /// Lists unit code and commercial code for each size in the capacity range; any search
        /// lacking either required key gets an empty list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var result = new List<Tuple<string, string>>();

            // Cerco solo le sole a pompa di calore
            if (!(searchedKeys.Contains("air_heatpump")))
            {
                return result;
            }

            // Cerco solo la standard
            if (!(searchedKeys.Contains("version-standard")))
            {
                return result;
            }

            // Definisco il range di capacità di ricerca (comunque Dhi>C>Dlow)
            var tolRange_C = new Tuple<int, int>(0, 0);
            // Range bounds are truncated to int, e.g. 100 asked with 10 % tolerance gives (90,
            // 110); a capacity not above zero leaves (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                tolRange_C = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                                 (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }
            var tolRange_H = new Tuple<int, int>(0, 0);
            if(referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                tolRange_H = new Tuple<int, int>((int)((double)referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)),
                                                 (int)((double)referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));
            }

            // Cerco tutte le taglie
            var rows = Generic.FindUnitRange(unitCode, null, tolRange_C, tolRange_H, null);
            if (rows == null || rows.Rows.Count == 0)
            {
                return result;
            }

            // Saved before ForceKey starts changing the shared engine.
            string currentComCode = unitConfig.CommercialCode;
            foreach (System.Data.DataRow row in rows.Rows)
            {
                // ForceKey changes the shared unitConfig, so after the loop it is set back to the
                // commercial code it had before.
                unitConfig.ForceKey("size", row["Size"].ToString());
                // Each tuple is read right after forcing the size, so it carries the codes of that
                // row's size.
                result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.CommercialCode));
            }
            unitConfig.CommercialCode = currentComCode;

            return result;
        }

        /// <summary>
        /// Always true for this unit.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// The integer values are used, as strings, as the main tag of the generic diagram lookup
        /// in GetDeclaredData.
        /// </summary>
        private enum DeclaredData
        {
            Standard = 80,
            Floor = 81,
            HighTemperature = 82,
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Without loaded data or an engine there is nothing to describe, so null is returned
            // instead of a document.
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // Rating values come from the last calculated results, so the document reflects the
            // most recent GetUnitData call with calculation.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                                                ke.Results.Cooling.Capacity,
                                                ke.Results.Cooling.AirExchanger.DryTemperature,
                                                ke.Results.Cooling.WaterExchanger.InletTemperature,
                                                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                ke.Results.Heating.Capacity,
                                                ke.Results.Heating.AirExchanger.DryTemperature,
                                                ke.Results.Heating.AirExchanger.WetTemperature,
                                                ke.Results.Heating.WaterExchanger.InletTemperature,
                                                ke.Results.Heating.WaterExchanger.OutletTemperature,
                                                ke.GeneralData.CoolingCircuit.CircuitNumber,
                                                ke.GeneralData.CoolingCircuit.CompressorNumber,
                                                ke.GeneralData.Cooling.AirExchanger.Number,
                                                ke.GeneralData.WaterExchanger.Connections(),
                                                (string)null,
                                                ke.Results.Cooling.Pumps.Count,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                mSystem_converter);
        }

        /// <summary>
        /// Returns an empty list in every case, whether ke is loaded or not.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var list = new List<baseElement>();
            if (ke == null)
            {
                return list;
            }

            return list;
        }

        public override double[] GetGenericDiagram(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.None)
        {
            // Any exception from the lookup is swallowed and null returned, so callers must check
            // for null rather than catch.
            try
            {
                return Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), string.Empty, mainTag, subTag);
            }
            catch { }
            return null;
        }

        public override double GetGenericDiagramValue(string mainTag, string subTag, Generic.eCalcWhere mode)
        {
            // Main tag "11300" returns 1 for every mode and even when nothing is loaded.
            if (mainTag == "11300")
            {
                return 1;
            }

            if (ke != null)
            {
                if (mode == Generic.eCalcWhere.Cooling)
                {
                    // Returns 1 only at 35 °C air, 7 °C water out, 5 K step and no glycol;
                    // otherwise falls through to 0.
                    if ((ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR)
                    &&  (ke.Results.Cooling.WaterExchanger.ThermalStep == 5.0)
                    &&  (ke.Results.Cooling.WaterExchanger.Glycol == 0)
                    &&  (ke.Results.Cooling.WaterExchanger.OutletTemperature == 7.0))
                    {
                        return 1;
                    }
                }
                else if (mode == Generic.eCalcWhere.Heating)
                {
                    // Heating returns 1 at reference air, 5 K step, no glycol and an outlet of 35,
                    // 45 or 55 °C.
                    if ((ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR)
                    &&  (ke.Results.Heating.WaterExchanger.ThermalStep == 5.0)
                    &&  (ke.Results.Heating.WaterExchanger.Glycol == 0)
                    &&  ((ke.Results.Heating.WaterExchanger.OutletTemperature == 35.0)
                      || (ke.Results.Heating.WaterExchanger.OutletTemperature == 45.0)
                      || (ke.Results.Heating.WaterExchanger.OutletTemperature == 55.0)))
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        private void calcWorkingModes()
        {
            // Cooling input combines the nominal data from GeneralData, Setup's reference and
            // limit values, and full-load tables and envelopes for the current size.
            var cool = new AirToWater.UnitInfo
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

                pt_capacity = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), "", Generic.ePolyType.CoolingCapacity, PerformanceTables.LoadingType.FullLoad),
                pt_power = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), "", Generic.ePolyType.CoolingAbsorbed, PerformanceTables.LoadingType.FullLoad),

                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling)
            };

            // Heating is built the same way with the heating tables, limits and envelopes;
            // exchanger coefficient and flow limits are shared with cooling.
            var heat = new AirToWater.UnitInfo
            {
                Capacity = ke.GeneralData.Heating.Capacity,
                Power = ke.GeneralData.Heating.Power,
                Current = ke.GeneralData.Heating.Current,

                Air_temperature = HEATING_AIR,
                WaterOut_temperature = HEATING_WATER_OUT,
                DT = HEATING_WATER_DT,
                DT_min = HEATING_WATER_DT_MIN,
                DT_max = HEATING_WATER_DT_MAX,

                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                pt_capacity = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), "", Generic.ePolyType.HeatingCapacity, PerformanceTables.LoadingType.FullLoad),
                pt_power = PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), "", Generic.ePolyType.HeatingAbsorbed, PerformanceTables.LoadingType.FullLoad),

                envelopes = loadEnvelopes(Generic.eCalcWhere.Heating)
            };

            // The two null arguments leave those UnitInfo slots empty; only the cooling and
            // heating inputs are given.
            var unit = new AirToWater(cool, (AirToWater.UnitInfo)null, heat, (AirToWater.UnitInfo)null,
                                      nominalVolt, unitVolt, ke.CalculationRule)
            {
                HasPerformanceTable = true,
                SkipStatusOnErrors = SkipStatusOnErrors
            };
            // Run writes into ke.Results; the unit's messages are appended afterwards, so earlier
            // messages such as a pump mismatch are kept.
            unit.Run(ke);
            DCPXon = unit.IsDCPactive;
            ke.Messages.AddRange(unit.Messages);

            // Valori standard e con ventilatori regolati
            if ((ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR)
            &&  (ke.Results.Cooling.WaterExchanger.ThermalStep == 5.0)
            &&  (ke.Results.Cooling.WaterExchanger.Glycol == 0)
            &&  (ke.Results.Cooling.WaterExchanger.OutletTemperature == 7.0))
            {
                var declaredData = GetDeclaredData(DeclaredData.Standard, OperatingMode.Cooling);
                ke.Results.Cooling.Capacity = (int)declaredData[0];
                ke.Results.Cooling.Power = (int)declaredData[1];
                // The computed effective pressure is moved to PressureDrops before declared value
                // [2] overwrites it; swapping these two lines would lose the computed value.
                ke.Results.Cooling.WaterExchanger.PressureDrops = ke.Results.Cooling.WaterExchanger.EffectivePressure;
                ke.Results.Cooling.WaterExchanger.EffectivePressure = declaredData[2];
            }

            // Valori standard, a pavimento e con ventilatori regolati o boiler
            if ((ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR)
            &&  (ke.Results.Heating.WaterExchanger.ThermalStep == 5.0)
            &&  (ke.Results.Heating.WaterExchanger.Glycol == 0))
            {
                // With 5 K step, an outlet of 35 °C uses Floor data and 45 °C uses Standard data;
                // any other outlet keeps the computed results.
                if (ke.Results.Heating.WaterExchanger.OutletTemperature == 35.0)
                {
                    var declaredData = GetDeclaredData(DeclaredData.Floor, OperatingMode.Heating);
                    ke.Results.Heating.Capacity = (int)declaredData[0];
                    ke.Results.Heating.Power = (int)declaredData[1];
                    ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                    ke.Results.Heating.WaterExchanger.EffectivePressure = declaredData[2];
                }
                else if (ke.Results.Heating.WaterExchanger.OutletTemperature == 45.0)
                {
                    var declaredData = GetDeclaredData(DeclaredData.Standard, OperatingMode.Heating);
                    ke.Results.Heating.Capacity = (int)declaredData[0];
                    ke.Results.Heating.Power = (int)declaredData[1];
                    ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                    ke.Results.Heating.WaterExchanger.EffectivePressure = declaredData[2];
                }
            }

            // Valori standard, alta temperatura e con ventilatori regolati , sbrinamento Hot Gas
            if ((ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR)
            &&  (ke.Results.Heating.WaterExchanger.ThermalStep == 8.0)
            &&  (ke.Results.Heating.WaterExchanger.Glycol == 0)
            &&  (ke.Results.Heating.WaterExchanger.OutletTemperature == 55.0))
            {
                var declaredData = GetDeclaredData(DeclaredData.HighTemperature, OperatingMode.Heating);
                ke.Results.Heating.Capacity = (int)declaredData[0];
                ke.Results.Heating.Power = (int)declaredData[1];
                ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
                ke.Results.Heating.WaterExchanger.EffectivePressure = declaredData[2];
            }
        }

        private void loadPlumbingData()
        {
            // Pumps are loaded at unitVolt for the current size; heating gets a DeepCopy of the
            // cooling list rather than the same list reference.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, null, unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            if (!ke.Results.hasPumps())
            {
                // The mismatch is added as non-clearable, but GetUnitData goes on; its return
                // value then depends on how HasErrors treats this message.
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the engine's current size key, so the result follows whatever code unitConfig
            // holds at call time.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode, Generic.eCalcWhere.None);
        }

        private double[] GetDeclaredData(DeclaredData whichData, OperatingMode mode)
        {
            // The main tag is the DeclaredData value (80, 81 or 82) and the sub tag the
            // OperatingMode value; callers read indexes 0 to 2 of the result as capacity, power
            // and effective pressure.
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, ((int)whichData).ToString(), ((int)mode).ToString());
        }
    }
}
