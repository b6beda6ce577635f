/*
 * Selects and rates one air-to-water heat pump range. Init fixes the unit code, creates the
 * configuration engine, sets the operating limits and registers one thermostatic valve entry, so
 * it must run before any other method. CalculateUnit reads the configured size and options, loads
 * stored unit data, then the pump list. It builds cooling, heating and optional recovery inputs
 * for the AirToWater calculator and adds efficiency figures, a drawing name and notes from the
 * results. GetAvailableUnits walks sizes and hydraulic kits that match a set of search keys and
 * returns cloned unit data inside the requested capacity and sound bounds. The fields DS, DVC,
 * unitConfig and the voltages are shared state: CalculateUnit sets them before calcWorkingModes
 * and its helpers read them, and GetAvailableUnits overwrites DS and the configuration keys.
 */
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps one selection's state in instance fields between calls, so the calls on one instance
    /// must not overlap.
    /// </summary>
    class ANL_1_HP : _Base
    {
        /// <summary>
        /// Holds curve sets read by wLetturaCurva, indexed by curve number. This class fills and
        /// reads slots 1, 2, 3, 5 and 6, after StructureInit has prepared the array in Init.
        /// </summary>
        ISDIAGRAMS[] DVC = new ISDIAGRAMS[13];

        string unitVersion, unitCode;
        /// <summary>
        /// Set in CalculateUnit from the power_supply key. unitVolt goes to the pump lookup and the
        /// calculator, and nominalVolt goes into each UnitInfo.Voltage.
        /// </summary>
        int unitVolt, nominalVolt;
        eSelectionType selType;
        ConfigEngine unitConfig;
        /// <summary>
        /// Unit data for the current calculation. CalculateUnit takes it from the caller, and
        /// GetAvailableUnits replaces it with each clone it builds.
        /// </summary>
        sAWchiller DS;

        /// <summary>
        /// Init adds exactly one entry. tValves[0] gives the low outlet threshold in CalculateUnit,
        /// and loadEnvelopes looks up a valve by the application key.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// The unit code stays "ANL" whatever unit_code holds; unit_code only feeds the
        /// configuration engine and its short name.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "ANL";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code, GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            // Prepares the curve slots before any wLetturaCurva call writes into them.
            StructureInit(ref DVC);

            // These overwrite inherited limits. COOLING_WATER_OUT_MAX is not assigned here, so
            // UpdateOptions uses whatever _Base holds for it.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_WATER_OUT_MIN = -10;

            HEATING_AIR_MIN = -10;
            HEATING_AIR_MAX = 42;
            HEATING_WATER_OUT_MAX = 50;

            RECOVERY_WATER_OUT_MAX = 65;

            // This single entry is what tValves[0] and the lookup in loadEnvelopes resolve to.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
        }

        /// <summary>
        /// Returns false early when the commercial code fails parsing or stored data fails to load.
        /// Otherwise it returns true only if the calculator's messages carry no errors. Pumps must
        /// be loaded before calcWorkingModes, because the K coefficient choice depends on the pump
        /// count.
        /// </summary>
        public override bool CalculateUnit(sAWchiller unitDS)
        {
            DS = unitDS;

            unitConfig.CommercialCode = DS.CommercialCode;
            // The size is copied to DS before the parse check, so DS.UnitSize is set even when the
            // method returns false.
            DS.UnitSize = unitConfig.GetKey("size");

            // A parsing-type message means the commercial code could not be decoded; every later
            // GetKey would then be unreliable.
            if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode) return false;

            unitVersion = unitConfig.ReadDbSearchVersion();

            // Clears results from an earlier run on the same data before the stored values are
            // loaded again.
            DS.ClearData();

            string powerSupply = unitConfig.GetKey("power_supply");
            // Only "M" selects 230; any other value, including an empty one, gives 400. The
            // nominal voltage is 400 in both cases.
            if (powerSupply == "M")
            {
                unitVolt = 230;
                nominalVolt = 400;
            }
            else
            {
                unitVolt = 400;
                nominalVolt = 400;
            }

            // Loads curve set 2 into DVC[2]. Its result is not tested here; calcWorkingModes reads
            // this slot only when pumps are present.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[2], "2", string.Empty);
            // Loading depends on the heat_recovery option. On failure a DataLoading message is
            // added and the method stops before any calculation.
            if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.DataLoading });
                return false;
            }

            // Reference inlet temperatures come from the outlet and the difference. For cooling,
            // an outlet of 7 with a difference of 5 gives an inlet of 12. For heating, an outlet
            // of 35 with a difference of 5 gives an inlet of 30. The heating wet bulb is taken as
            // 1 below the dry bulb.
            DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;
            DS.GeneralData.CoolingData.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
            DS.GeneralData.CoolingData.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
            DS.GeneralData.HeatingData.referenceAirTemperatureDB = HEATING_AIR;
            DS.GeneralData.HeatingData.referenceAirTemperatureWB = HEATING_AIR - 1;
            DS.GeneralData.HeatingData.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
            DS.GeneralData.HeatingData.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
            // Size comparisons choose the drawing: "040" and below use the first, sizes from above
            // "040" up to below "102" use the second, and "102" and up use the third. For example,
            // "090" gets ANL1_2.jpg.
            if (unitConfig.IsSizeEqualToOrLessThan("040"))
                DS.GeneralData.Dimensions.DrawingName = "ANL1_1.jpg";
            else if (unitConfig.IsSizeLessThan("102"))
                DS.GeneralData.Dimensions.DrawingName = "ANL1_2.jpg";
            else
                DS.GeneralData.Dimensions.DrawingName = "ANL1_3.jpg";

            // This order is required: calcWorkingModes reads Pumps.Count, and it also sets DCPXon,
            // which the technical document below uses.
            loadPlumbingData();
            calcWorkingModes();

            // DCPXon is passed as calcWorkingModes left it, before the option and size checks
            // further down can clear it. The plumbing description is null when plumbing is "°".
            TechnicalDocument = GetTechnicalDocument(
                unitConfig,
                unitConfig.GetKeyDescription("model"),
                DCPXon, DCPXon,
                DS.GeneralData.CoolingData.Capacity,
                DS.GeneralData.CoolingData.referenceAirTemperatureDB, DS.GeneralData.CoolingData.referenceWaterTemperatureIN, DS.GeneralData.CoolingData.referenceWaterTemperatureOUT,
                DS.GeneralData.HeatingData.Capacity,
                DS.GeneralData.HeatingData.referenceAirTemperatureDB, DS.GeneralData.HeatingData.referenceAirTemperatureWB, DS.GeneralData.HeatingData.referenceWaterTemperatureIN, DS.GeneralData.HeatingData.referenceWaterTemperatureOUT,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.FanGroup.Number,
                DS.GeneralData.WaterExchanger.Connections,
                (unitConfig.IsValue("plumbing", "°") ? null : unitConfig.GetKeyDescription("plumbing")),
                DS.Results.Cooling.Pumps.Count, DS.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, DS.GeneralData.WaterExchanger.HydroKit.TankNumber, DS.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);

            // ESEER is filled only under the EN 14511 2013 rule. It starts at 0, so a failed curve
            // read or an unlisted plumbing value leaves it at 0.
            if (DS.CalculationRule == CalculationRules.EN_14511_2013)
            {
                DS.GeneralData.CoolingData.ESEER = 0;
                // Plumbing picks the curve column: "°" uses column 1, "P" and "A" use 2, "N" and
                // "Q" use 3.
                if (wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[1], "1", string.Empty))
                    switch (unitConfig.GetKey("plumbing"))
                    {
                        case "°":
                            DS.GeneralData.CoolingData.ESEER = DVC[1].Curv.C[1, 2, 1];
                            break;
                        case "P":
                        case "A":
                            DS.GeneralData.CoolingData.ESEER = DVC[1].Curv.C[1, 2, 2];
                            break;
                        case "N":
                        case "Q":
                            DS.GeneralData.CoolingData.ESEER = DVC[1].Curv.C[1, 2, 3];
                            break;
                    }
            }

            // The DCPX note is suppressed for heat recovery "D" and for sizes "030" through "090".
            // Otherwise it is added whenever the calculator reported the DCP function as active.
            if (unitConfig.IsValue("heat_recovery", "D")) DCPXon = false;
            if (DCPXon && unitConfig.IsSizeEqualToOrGreaterThan("030") && unitConfig.IsSizeEqualToOrLessThan("090")) DCPXon = false;

            if (DCPXon) DS.Notes.Add(new PageDocument.Document.Paragraph(string.Format(valnoLio.Selection.note_accessoryNeeded, "DCPX")));
            // Alerts only when cooling was calculated and the outlet is below the first slicer of
            // the single valve entry.
            if (DS.Results.Cooling.ToDo && DS.Results.Cooling.WaterExchanger.OutletTemperature < tValves[0].Slicers[0]) DS.Notes.Add(new PageDocument.Document.Paragraph(valnoLio.Selection.alert_LowTemperatureHeatPump));

            unitDS = DS;
            // DS.Messages holds the calculator's messages here, because calcWorkingModes replaced
            // the list, so the result reflects the calculation run.
            return !DS.Messages.HasErrors();
        }
        /// <summary>
        /// Only the first control is used, so ctrls must hold at least one item. A value outside
        /// the cooling outlet range is reset to the default; for example, with a minimum of -10, a
        /// value of -12 becomes COOLING_WATER_OUT. Either way, the bounds are then copied onto the
        /// control.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            double minimumTemperature = COOLING_WATER_OUT_MIN, maximumTemperature = COOLING_WATER_OUT_MAX, defaultTemperature = COOLING_WATER_OUT;
            control_item t1 = ctrls[0];

            unitConfig.CommercialCode = commercial_code;

            if (t1.value < minimumTemperature | t1.value > maximumTemperature) t1.value = defaultTemperature;
            t1.minimum_value = minimumTemperature;
            t1.maximum_value = maximumTemperature;
        }

        /// <summary>
        /// Returns an empty list when the keys ask for a chiller, free cooling, multifunction,
        /// total recovery, or high efficiency without standard, or when air_heatpump is absent.
        /// Otherwise it yields one clone per accepted size and kit pair.
        /// </summary>
        public override List<sAWchiller> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<sAWchiller> alternativeUnits = new List<sAWchiller>();

            int soundMaximum = 0;

            if (searchedKeys.Contains("air_chiller") | !searchedKeys.Contains("air_heatpump") | searchedKeys.Contains("air_freecooling") | searchedKeys.Contains("air_multifunction")) return alternativeUnits;

            List<string> hydroKit = new List<string>();
            // The pump and tank keys choose the kits: pump with tank tries "A" and "Q", pump alone
            // tries "P" and "N", and no pump tries only "°". A tank without a pump is treated as
            // no pump.
            bool withPump = searchedKeys.Contains("water-pump");
            bool withTank = searchedKeys.Contains("water-tank");
            bool partialRecovery = searchedKeys.Contains("partial-recovery");

            if (searchedKeys.Contains("total-recovery")) return alternativeUnits;
            if (withPump)
            {
                if (withTank)
                {
                    hydroKit.Add("A");
                    hydroKit.Add("Q");
                }
                else
                {
                    hydroKit.Add("P");
                    hydroKit.Add("N");
                }
            }
            else
                hydroKit.Add("°");

            if ((searchedKeys.Contains("version-highefficiency") && (!searchedKeys.Contains("version-standard")))) return alternativeUnits;

            // The key is expected as "sound-check:" followed by an integer, for example
            // "sound-check:75" gives 75. Any other suffix makes int.Parse throw. Without the key
            // the limit stays 0, which disables the sound filter.
            if (searchedKeys.FindIndex(T => T.StartsWith("sound-check")) != -1)
                soundMaximum = int.Parse(searchedKeys.Find(T => T.StartsWith("sound-check")).Replace("sound-check:", ""));

            // Size, heat recovery and plumbing are written into the shared unitConfig, so they
            // persist after the search and affect later calls that read the configuration.
            foreach (string size in unitConfig.ReadSizeList())
            {
                unitConfig.ForceKey("size", size);

                // With partial recovery requested, a size that cannot take option "D" is skipped
                // entirely.
                if ((partialRecovery) && (!unitConfig.SetKey("heat_recovery", "D"))) continue;

                foreach (string _kit in hydroKit)
                {
                    // A kit the current size does not offer is skipped, leaving the other kit of
                    // the pair to be tried.
                    if (!unitConfig.SetKey("plumbing", _kit)) continue;

                    // Each candidate starts from a clone of the reference data, so the reference
                    // is not altered and every list entry is a separate object.
                    DS = referenceDS.Clone<sAWchiller>();
                    DS.UnitCode = unitConfig.UnitCode;
                    DS.UnitSize = size;
                    DS.CommercialCode = unitConfig.CommercialCode;

                    if (!DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery"))) continue;

                    // A requested capacity of 0 disables the check. Otherwise nominal capacity
                    // must lie within 70 to 130 percent; for example, asking 100 keeps units from
                    // 70 to 130.
                    if (referenceDS.Results.Cooling.Capacity_Asked != 0)
                        if ((DS.GeneralData.CoolingData.Capacity < (referenceDS.Results.Cooling.Capacity_Asked * 0.7)) | (DS.GeneralData.CoolingData.Capacity > (referenceDS.Results.Cooling.Capacity_Asked * 1.3))) continue;

                    if (referenceDS.Results.Heating.Capacity_Asked != 0)
                        if ((DS.GeneralData.HeatingData.Capacity < (referenceDS.Results.Heating.Capacity_Asked * 0.7)) | (DS.GeneralData.HeatingData.Capacity > (referenceDS.Results.Heating.Capacity_Asked * 1.3))) continue;

                    if (soundMaximum > 0 & DS.GeneralData.SoundData.Power > soundMaximum) continue;

                    alternativeUnits.Add(DS);
                }
            }

            return alternativeUnits;
        }

        /// <summary>
        /// Fills the cooling, heating and, when requested, recovery inputs from DS, the curve sets
        /// and fixed constants, then runs AirToWater, which writes its results into DS. DS, the
        /// pump lists and, when pumps exist, DVC[2] must already be loaded.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater unitCalc;

            AirToWater.UnitInfo coolingUnit = new AirToWater.UnitInfo(), heatingUnit = new AirToWater.UnitInfo(), recoveryUnit = new AirToWater.UnitInfo();

            string plumbing = unitConfig.GetKey("plumbing");

            // The setpoint falls linearly from 30 at an outlet of 4 to 20 at an outlet of 5. For
            // example, 4.5 gives 25.
            coolingUnit.DCPsetpoint = InterpolazioneLineare(new double[] { 4, 5 }, new double[] { 30, 20 }, DS.Results.Cooling.WaterExchanger.OutletTemperature);
            coolingUnit.WaterOut_temperature = COOLING_WATER_OUT;
            coolingUnit.DT = COOLING_WATER_DT;
            coolingUnit.DT_min = COOLING_WATER_DT_MIN;
            coolingUnit.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, the K coefficient comes from curve set 2: "N" and "Q" read column 2 and
            // any other plumbing reads column 1. Without pumps the exchanger's own value is used.
            if (DS.Results.Cooling.Pumps.Count > 0)
            {
                if ((plumbing == "N") | (plumbing == "Q"))
                    coolingUnit.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 2], DVC[2].Curv.C[1, 2, 2]);
                else
                    coolingUnit.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 1], DVC[2].Curv.C[1, 2, 1]);
            }
            else
                coolingUnit.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
            coolingUnit.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
            coolingUnit.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;
            coolingUnit.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingUnit.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            // Capacity passes through FakeMyValues, which may return a negated curve value in
            // place of the nominal one. Cooling power is taken as stored.
            coolingUnit.Capacity = FakeMyValues(ePolyType.CoolingCapacity, DS.Results.Cooling, DS.GeneralData.CoolingData.Capacity);
            coolingUnit.Power = DS.GeneralData.CoolingData.Power;
            coolingUnit.Current = DS.GeneralData.CoolingData.Current;
            coolingUnit.Voltage = nominalVolt;
            coolingUnit.Air_temperature = COOLING_AIR;
            coolingUnit.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating capacity and power both pass through FakeMyValues, each with its own curve
            // set.
            heatingUnit.Capacity = FakeMyValues(ePolyType.HeatingCapacity, DS.Results.Heating, DS.GeneralData.HeatingData.Capacity);
            heatingUnit.Power = FakeMyValues(ePolyType.HeatingAbsorbed, DS.Results.Heating, DS.GeneralData.HeatingData.Power);
            heatingUnit.Current = DS.GeneralData.HeatingData.Current;
            heatingUnit.Voltage = nominalVolt;
            heatingUnit.Air_temperature = HEATING_AIR;
            // Unlike cooling, the heating setpoint is fixed at 20 and not interpolated.
            heatingUnit.DCPsetpoint = 20;
            heatingUnit.WaterOut_temperature = HEATING_WATER_OUT;
            heatingUnit.DT = HEATING_WATER_DT;
            heatingUnit.DT_min = HEATING_WATER_DT_MIN;
            heatingUnit.DT_max = HEATING_WATER_DT_MAX;
            if (DS.Results.Heating.Pumps.Count > 0)
            {
                if ((plumbing == "N") | (plumbing == "Q"))
                    heatingUnit.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 2], DVC[2].Curv.C[1, 2, 2]);
                else
                    heatingUnit.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 1], DVC[2].Curv.C[1, 2, 1]);
            }
            else
                heatingUnit.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
            heatingUnit.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
            heatingUnit.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;
            heatingUnit.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heatingUnit.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heatingUnit.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // When recovery is not requested, recoveryUnit keeps its default values but is still
            // handed to the calculator.
            if (DS.Results.Recovery.ToDo)
            {
                recoveryUnit.Capacity = DS.GeneralData.RecoveryData.Capacity;
                recoveryUnit.Voltage = nominalVolt;
                recoveryUnit.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryUnit.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryUnit.DT = RECOVERY_WATER_DT;
                recoveryUnit.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryUnit.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryUnit.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryUnit.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
                recoveryUnit.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }

            unitCalc = new AirToWater(coolingUnit, null, heatingUnit, recoveryUnit, GlycolFreeSidePercentage, 0, unitVolt, DS.CalculationRule);
            unitCalc.Run(DS);

            // Copied back so that CalculateUnit can build the technical document and the DCPX note
            // from it.
            DCPXon = unitCalc.isDCPactive;

            // Replaces the message list in DS, so only the calculator's messages remain after this
            // call.
            DS.Messages = unitCalc.Messages;
        }

        /// <summary>
        /// Returns the nominal value unless all of these hold: the thermal step equals the default
        /// difference, the air temperature equals a fixed value (35, or 7 for heating absorbed),
        /// the curve's first entry equals the outlet temperature, and the stored entry is not
        /// 999999. In that case it returns the entry negated after truncation to int; for example,
        /// 123.7 gives -123. Each call rereads its curve slot.
        /// </summary>
        private int FakeMyValues(ePolyType what, AirToWaterResults.Data exchanger, int realData)
        {
            if (what == ePolyType.CoolingCapacity)
            {
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[3], "3", string.Empty);
                if ((exchanger.WaterExchanger.ThermalStep == COOLING_WATER_DT) & (exchanger.AirExchanger.Temperature == 35) && DVC[3].Curv.C[1, 1, 1] == exchanger.WaterExchanger.OutletTemperature && DVC[3].Curv.C[1, 2, 1] != 999999)
                    return (int)DVC[3].Curv.C[1, 2, 1] * -1;
            }
            if (what == ePolyType.HeatingCapacity)
            {
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[5], "5", string.Empty);
                if ((exchanger.WaterExchanger.ThermalStep == HEATING_WATER_DT) & (exchanger.AirExchanger.Temperature == 35) && DVC[5].Curv.C[1, 1, 1] == exchanger.WaterExchanger.OutletTemperature && DVC[5].Curv.C[1, 2, 1] != 999999)
                    return (int)DVC[5].Curv.C[1, 2, 1] * -1;
            }
            if (what == ePolyType.HeatingAbsorbed)
            {
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[6], "6", string.Empty);
                if ((exchanger.WaterExchanger.ThermalStep == HEATING_WATER_DT) & (exchanger.AirExchanger.Temperature == 7) && DVC[6].Curv.C[1, 1, 1] == exchanger.WaterExchanger.OutletTemperature && DVC[6].Curv.C[1, 2, 1] != 999999)
                    return (int)DVC[6].Curv.C[1, 2, 1] * -1;
            }

            return realData;
        }
        /// <summary>
        /// Returns ten coefficients chosen by type and by the temperatures in DS.Results, or by
        /// size. All are divided by 1000 before return. A type not listed leaves all ten at zero.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] res = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    res[0] = 1252.43548077932;
                    res[1] = 31.0699951621247;
                    res[2] = -8.85667322904338;
                    res[3] = -0.19824872375303;
                    res[4] = -0.352058791773760;
                    res[5] = -0.0974576636170789;
                    res[6] = 0.0016265023336687;
                    res[7] = 0.00263503188507623;
                    res[8] = 0.00156749052751294;
                    res[9] = 0.000910232992727909;
                    break;
                case ePolyType.CoolingAbsorbed:
                    // An air temperature of exactly 7 takes the second set.
                    if (DS.Results.Cooling.AirExchanger.Temperature > 7)
                    {
                        res[0] = 409.514393549862;
                        res[1] = 10.8748251068973;
                        res[2] = -0.106343357483464;
                        res[3] = -0.890171436240162;
                        res[4] = 0.300128208547016;
                        res[5] = 0.749174913974007;
                        res[6] = 0.021732204955676;
                        res[7] = 0.000395575862471514;
                        res[8] = -0.00543858830299491;
                        res[9] = -0.00923539667987321;
                    }
                    else
                    {
                        res[0] = 441.907359129358;
                        res[1] = 3.79470367525345;
                        res[2] = 0.713020741738075;
                        res[3] = -0.285434920731287;
                        res[4] = -0.169088197934298;
                        res[5] = 0.772391391416205;
                        res[6] = 0.00448083257671642;
                        res[7] = 0.0104639181628406;
                        res[8] = 0.00311542005873586;
                        res[9] = -0.0101518880468821;
                    }
                    break;
                case ePolyType.HeatingCapacity:
                    // Below 2, from 2 to below 4, and 4 or above use separate sets.
                    if (DS.Results.Heating.AirExchanger.Temperature < 2)
                    {
                        res[0] = 1109.30607668923;
                        res[1] = 38.8766300574776;
                        res[2] = -16.2601755048591;
                        res[3] = -0.0462347680666671;
                        res[4] = -1.12585019441403;
                        res[5] = 0.254647313244695;
                        res[6] = 0.00252525260517895;
                        res[7] = 0.000727373293660350;
                        res[8] = 0.0130683579710923;
                        res[9] = -0.00174048774899082;
                    }
                    else if (DS.Results.Heating.AirExchanger.Temperature < 4)
                    {
                        res[0] = 973.34782655916400;
                        res[1] = -519.839759858552;
                        res[2] = 26.0997163378803;
                        res[3] = 210.128571167407;
                        res[4] = -2.30085720335750;
                        res[5] = -0.66200004649321100;
                        res[6] = -22.1666666474684;
                        res[7] = 0.0171428591827861;
                        res[8] = 0.0260000005645650;
                        res[9] = 0.00480000035063247;
                    }
                    else
                    {
                        res[0] = 1016.7501646083200;
                        res[1] = 49.2813767232317;
                        res[2] = -11.1594564625718;
                        res[3] = -1.01197569714384;
                        res[4] = -0.420091485846563;
                        res[5] = 0.24671305020077;
                        res[6] = 0.0304827946899521;
                        res[7] = -0.00483963573455667;
                        res[8] = 0.00215504980121025;
                        res[9] = -0.00228571415970253;
                    }
                    break;
                case ePolyType.HeatingAbsorbed:
                    // Sizes below "040" and size "050" share the first set. "040" itself and all
                    // other sizes take the second.
                    if (unitConfig.IsSizeLessThan("040") | unitConfig.IsSizeEqualTo("050"))
                    {
                        res[0] = -3683.72891064027;
                        res[1] = 0.436080101997440;
                        res[2] = 319.999999055280;
                        res[3] = 0.0224067694443121;
                        res[4] = -0.0000000698296511769992;
                        res[5] = -7.67999998582698;
                        res[6] = -0.00113802985218969;
                        res[7] = 0.00000000484762001993957;
                        res[8] = 0.000000000331158404206553;
                        res[9] = 0.0639999998803810;
                    }
                    else
                    {
                        res[0] = -4883.72901599584;
                        res[1] = 0.436089495235773;
                        res[2] = 418.666669314284;
                        res[3] = 0.0224074643157735;
                        res[4] = -0.000000663097017415891;
                        res[5] = -10.2400000098910;
                        res[6] = -0.00113802985208710;
                        res[7] = -0.0000000115024165228338;
                        res[8] = 0.00000000894102831682249;
                        res[9] = 0.0853333331753102;
                    }
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    // Air up to 25 has its own set. Above that, the same two sets alternate on the
                    // recovery outlet, with the split at 50 for air up to 30, 55 up to 40, and 60
                    // beyond. For example, air 35 with an outlet of 52 is below 55 and takes the
                    // first of the pair.
                    if (DS.Results.Cooling.AirExchanger.Temperature <= 25)
                    {
                        res[0] = 1.00728786614532;
                        res[1] = 1.18211051362441;
                        res[2] = 1.10885273495018;
                        res[3] = -1.09110256404907;
                        res[4] = 3.00067607917845;
                        res[5] = 2.18879980362129;
                        res[6] = 0.00341794871758610;
                        res[7] = 0.0292811721611867;
                        res[8] = -0.142568251494932;
                        res[9] = 0.0139188557397273;
                    }
                    else if (DS.Results.Cooling.AirExchanger.Temperature <= 30)
                    {
                        if (DS.Results.Recovery.WaterExchanger.OutletTemperature < 50)
                        {
                            res[0] = -21215.3696728709;
                            res[1] = -82.6397286258045;
                            res[2] = 2041.67238254446;
                            res[3] = -0.601446988836921;
                            res[4] = 1.82658983736496;
                            res[5] = -55.1830142363669;
                            res[6] = 0.0101676527281531;
                            res[7] = -0.0188017115745979;
                            res[8] = -0.00301884992632408;
                            res[9] = 0.498186062134991;
                        }
                        else
                        {
                            res[0] = 6588.37042263536;
                            res[1] = -224.412946828187;
                            res[2] = -127.400931268006;
                            res[3] = 1.80229083905925;
                            res[4] = 5.71062671594763;
                            res[5] = -0.263318549121893;
                            res[6] = -0.00767575145611005;
                            res[7] = -0.00988266704800146;
                            res[8] = -0.0745511111415674;
                            res[9] = 0.0488982718992829;
                        }
                    }
                    else if (DS.Results.Cooling.AirExchanger.Temperature <= 40)
                    {
                        if (DS.Results.Recovery.WaterExchanger.OutletTemperature < 55)
                        {
                            res[0] = -21215.3696728709;
                            res[1] = -82.6397286258045;
                            res[2] = 2041.67238254446;
                            res[3] = -0.601446988836921;
                            res[4] = 1.82658983736496;
                            res[5] = -55.1830142363669;
                            res[6] = 0.0101676527281531;
                            res[7] = -0.0188017115745979;
                            res[8] = -0.00301884992632408;
                            res[9] = 0.498186062134991;
                        }
                        else
                        {
                            res[0] = 6588.37042263536;
                            res[1] = -224.412946828187;
                            res[2] = -127.400931268006;
                            res[3] = 1.80229083905925;
                            res[4] = 5.71062671594763;
                            res[5] = -0.263318549121893;
                            res[6] = -0.00767575145611005;
                            res[7] = -0.00988266704800146;
                            res[8] = -0.0745511111415674;
                            res[9] = 0.0488982718992829;
                        }
                    }
                    else if (DS.Results.Recovery.WaterExchanger.OutletTemperature < 60)
                    {
                        res[0] = -21215.3696728709;
                        res[1] = -82.6397286258045;
                        res[2] = 2041.67238254446;
                        res[3] = -0.601446988836921;
                        res[4] = 1.82658983736496;
                        res[5] = -55.1830142363669;
                        res[6] = 0.0101676527281531;
                        res[7] = -0.0188017115745979;
                        res[8] = -0.00301884992632408;
                        res[9] = 0.498186062134991;
                    }
                    else
                    {
                        res[0] = 6588.37042263536;
                        res[1] = -224.412946828187;
                        res[2] = -127.400931268006;
                        res[3] = 1.80229083905925;
                        res[4] = 5.71062671594763;
                        res[5] = -0.263318549121893;
                        res[6] = -0.00767575145611005;
                        res[7] = -0.00988266704800146;
                        res[8] = -0.0745511111415674;
                        res[9] = 0.0488982718992829;
                    }
                    break;
            }

            // Scales every coefficient down together; for example, 31.07 becomes 0.03107.
            for (int i = 0; i <= 9; i++) res[i] /= 1000;
            return res;
        }
        private void loadPlumbingData()
        {
            // The pump list depends on size, model, version, plumbing and supply voltage. The
            // heating list is a deep copy, so the calculator's changes to one side do not reach
            // the other.
            DS.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
            DS.Results.Heating.Pumps = DS.Results.Cooling.Pumps.DeepCopy();
        }
        /// <summary>
        /// Builds operating envelopes for one mode from fixed polygon points. Sizes "030" through
        /// "090" get a single standard envelope, and other sizes get split regions. Cooling
        /// envelopes pass through SetLowTemperatureEnvelopes with the valve and the current cooling
        /// outlet temperature.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Envelope> returnValue = new List<Envelope>();
            Envelope envl;
            ThermostaticValve tv = tValves.Find(unitConfig.GetKey("application"));

            // The second else pairs with this mode test, so every mode other than Heating takes
            // the cooling envelopes.
            if (operationMode == eCalcWhere.Heating)
                if (unitConfig.IsSizeEqualToOrGreaterThan("030") && unitConfig.IsSizeEqualToOrLessThan("090"))
                {
                    envl = new Envelope();
                    envl.Add(-10, 25);
                    envl.Add(-10, 32);
                    envl.Add(-5, 50);
                    envl.Add(20, 50);
                    envl.Add(42, 42);
                    envl.Add(42, 25);
                    envl.Type = Envelope.EnvelopeType.Standard;
                    returnValue.Add(envl, operationMode);
                }
                else
                {
                    // Outside "030" to "090", heating is split at 20 into a standard region and a
                    // high-temperature region that share the edge from (20,25) to (20,50).
                    envl = new Envelope();
                    envl.Add(-10, 25);
                    envl.Add(-10, 32);
                    envl.Add(-5, 50);
                    envl.Add(20, 50);
                    envl.Add(20, 25);
                    envl.Type = Envelope.EnvelopeType.Standard;
                    returnValue.Add(envl, operationMode);

                    envl = new Envelope();
                    envl.Add(20, 25);
                    envl.Add(20, 50);
                    envl.Add(42, 42);
                    envl.Add(42, 25);
                    envl.Type = Envelope.EnvelopeType.HighTemperature;
                    returnValue.Add(envl, operationMode);
                }
            else
            if (unitConfig.IsSizeEqualToOrGreaterThan("030") && unitConfig.IsSizeEqualToOrLessThan("090"))
            {
                envl = new Envelope();
                envl.Add(-10, -10);
                envl.Add(-10, 30);
                envl.Add(4, 46);
                envl.Add(9, 46);
                envl.Add(18, 40);
                envl.Add(18, -10);
                envl.Type = Envelope.EnvelopeType.Standard;
                returnValue.AddRange(SetLowTemperatureEnvelopes(envl, tv, Color.Black, LocMain.Envelope_lowTemp, DS.Results.Cooling.WaterExchanger.OutletTemperature), operationMode);
            }
            else
            {
                // The standard cooling region and the low-temperature region below it share the
                // edge through (4,30), (5,20) and (18,20). The low-temperature region is drawn in
                // blue with the DCP label appended.
                envl = new Envelope();
                envl.Add(-10, 30);
                envl.Add(0, 42);
                envl.Add(4, 46);
                envl.Add(9, 46);
                envl.Add(18, 40);
                envl.Add(18, 20);
                envl.Add(5, 20);
                envl.Add(4, 30);
                envl.Type = Envelope.EnvelopeType.Standard;
                returnValue.AddRange(SetLowTemperatureEnvelopes(envl, tv, Color.Black, LocMain.Envelope_lowTemp, DS.Results.Cooling.WaterExchanger.OutletTemperature), operationMode);

                envl = new Envelope();
                envl.Add(-10, -10);
                envl.Add(-10, 30);
                envl.Add(4, 30);
                envl.Add(5, 20);
                envl.Add(18, 20);
                envl.Add(18, -10);
                envl.Type = Envelope.EnvelopeType.LowTemperature;
                returnValue.AddRange(SetLowTemperatureEnvelopes(envl, tv, Color.Blue, LocMain.Envelope_lowTemp + " + " + LocMain.Envelope_dcp, DS.Results.Cooling.WaterExchanger.OutletTemperature), operationMode);
            }

            return returnValue;
        }
    }
}
