/*
 * Sizes an active chilled beam for one configured product code. Init builds the configurator
 * engine. CalculateUnit parses the commercial code, loads the dimension and nominal diagram data,
 * and runs the cooling and/or heating calculation. UpdateOptions reloads the diagram data when a
 * checking selection changes code. The working record sits in the DS field while calcWorkingModes,
 * calcCooling and calcHeating fill it, and is then handed back through the ref parameter. Each
 * mode derives active length and nozzle geometry from configurator indexes, then computes air-side
 * capacity, water-side capacity (directly, or by goal-seeking the water temperature step through
 * CoolingFormula or HeatingFormula), induction ratio, plenum pressure, dew point, sound power and
 * water pressure drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator;
using UnitsConversion;
using zentaVio.TridentGoalSeek;

namespace Selection.chilled_beam {
    /// <summary>
    /// Instances keep state between calls, and every entry point except Init uses the engine that
    /// Init creates, so Init must run first.
    /// </summary>
    internal class EHT_2003 : _Base {
        /// <summary>
        /// Together with PRESSURE_AIR these give the fresh-air density through the ideal-gas
        /// relation p / (R·T), which HEAT_CAPACITY_AIR then turns into an air-side capacity.
        /// </summary>
        private const double GAS_AIR = 287.1;
        private const double PRESSURE_AIR = 101325;
        private const double HEAT_CAPACITY_AIR = 1005;
        /// <summary>
        /// Water specific heat, used in both directions between water-side capacity, mass flow and
        /// temperature step.
        /// </summary>
        private const double HEAT_CAPACITY_WATER = 4182;
        private const double DENSITY_WATER = 996.7;

        /// <summary>
        /// Stored by Init; unitCode keys the diagram loads and selType gates the reload in
        /// UpdateOptions.
        /// </summary>
        private string unitCode;
        private zentaVio.Generic.eSelectionType selType;
        private Aldenex.Configurator.ConfigEngine unitConfig;
        /// <summary>
        /// Working record shared by the calculation methods during one CalculateUnit call; results
        /// and messages are written here and assigned back to the caller at the end.
        /// </summary>
        private zentaVio.Generic.sChilledBeam DS;
        /// <summary>
        /// Filled by the diagram loads; dimensionData must supply at least four values (A, B, C,
        /// empty weight) and nominalData at least three for UpdateOptions.
        /// </summary>
        private double[] dimensionData, nominalData;

        /// <summary>
        /// Indexed by the configurator's length index. Active length is nominal minus 0.22, so 1.2
        /// gives 0.98, the length that the water pressure drop divides by. That drop therefore
        /// scales linearly with ActiveLength / 0.98 and with the square of MassFlow × 3600, so
        /// doubling the flow quadruples it.
        /// </summary>
        private static readonly double[] nominalLengths = { 0.9, 1.2, 1.5, 1.8, 2.1, 2.4, 2.7, 3 };
        /// <summary>
        /// These nozzle arrays are parallel and indexed by the configurator's rod_size index, so
        /// each must keep five entries in the same order; index 0 is a 5 mm nozzle at 50 mm
        /// spacing.
        /// </summary>
        private static readonly string[] nozzleRods = { "5", "5", "10", "10 + 5", "10" };
        private static readonly double[] nozzleDiameters = { 5, 5, 10, 7.9, 10 };
        private static readonly int[] nozzleSpacings = { 50, 25, 50, 25, 25 };
        private static readonly double[] nozzleAreas = { 1.75, 6.61573526483718, 6.61573526483718, 11.4703716368312, 14.0 };
        /// <summary>
        /// Read only through the soundLabels enum cast to int, so this order must match the enum.
        /// Sound power sums a·ln((P/0.61)^(1/2.03)) (0.4926… is 1/2.03), then a k-weighted log10
        /// ratio of the rod's open area to that of a 5 mm nozzle at 50 mm spacing (zero for rod
        /// index 0), plus q, minus K1_b1, plus K1_b1 times an exponential in ActiveLength/0.98.
        /// </summary>
        private static readonly double[] soundCoefficients =
        {
            27.1148987192459,
            21.4769634784041,
            27.8132726346326,
            -37.7775181490527,
            0.725127093441529
        };
        private enum soundLabels
        {
            a,
            K1_b1,
            k,
            q,
            K2
        }

        /// <summary>
        /// Builds a fresh configurator for the unit code; BindToMatches is enabled only for
        /// checking selections.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code) {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
        }

        // questa funzione restituisce: false, se vi è stato un errore di calcolo (ad esempio non
        // viene trovato un punto di intersezione), true, se il calcolo è andato a buon fine. Se restituisce false
        // unitDS non sarà valido, mentre restituendo true sarà sempre valido. Questo parametro deve essere in/out
        // in modo tale da mantenere i parametri che sono stati impostati all'interno della funzione chiamante
        public override bool CalculateUnit(ref zentaVio.Generic.sChilledBeam unitDS) {
            // Setup must run before the mode calculations, because calcCooling and calcHeating
            // read the length and rod_size indexes from the parsed configuration.
            DS = unitDS;

            // aggiornamento dei dati di configurazione
            unitConfig.CommercialCode = DS.CommercialCode;
            // UnitSize is assigned before the parse check, but a parsing error returns before
            // unitDS is reassigned, so the caller's parameter is not written then.
            DS.UnitSize = unitConfig.GetKey("size");

            if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) {
                return false;
            }

            // impostazione dei dati consigliati sul dimensionale
            DS.ClearData();
            DS.rateItaly = unitConfig.UnitRateIta;
            DS.rateForeign = unitConfig.UnitRateExp;
            // Both loads key on the concatenated chosen option codes and differ only in the fourth
            // argument; the first result feeds the dimensions and weight below, the second feeds
            // UpdateOptions.
            dimensionData = zentaVio.Generic.LoadGenericDiagram(unitCode, string.Join(string.Empty, unitConfig.GetChosenOptions().ToArray()), string.Empty, "0", "0");
            nominalData = zentaVio.Generic.LoadGenericDiagram(unitCode, string.Join(string.Empty, unitConfig.GetChosenOptions().ToArray()), string.Empty, "1", "0");

            // calcolo delle temperature di mandata
            calcWorkingModes();

            // Dimensions are filled after the mode calculations; the int casts truncate any
            // fractional diagram values.
            DS.Dimensions = new zentaVio.Generic.sChilledBeam.DimensionData();
            DS.Dimensions.A = (int) dimensionData[0];
            DS.Dimensions.B = (int) dimensionData[1];
            DS.Dimensions.C = (int) dimensionData[2];
            DS.Weight_empty = (int) dimensionData[3];
            DS.Dimensions.DrawingName = "ChilledBeam.jpg";

            // Runs even when a mode failed, so the caller receives partial results alongside a
            // false return.
            unitDS = DS;

            // Warnings do not fail the calculation; messages flagged as errors and a failed cooling
            // or heating calculation do.
            return (!DS.Messages.HasErrors() && (!DS.Results.Cooling.ToDo || DS.Results.Cooling.Status) && (!DS.Results.Heating.ToDo || DS.Results.Heating.Status));
        }

        /// <summary>
        /// Does nothing outside checking mode or when the commercial code is unchanged. Otherwise
        /// it re-parses, reloads both diagrams and writes nominal values into the first four
        /// controls, so ctrls must hold at least four items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls) {
            // se la selezione è di controllo è ammessa la modifica ai parametri SL e versioni ma non di nozzle_rod e length
            if (selType == zentaVio.Generic.eSelectionType.Checking && unitConfig.CommercialCode != commercial_code) {
                unitConfig.CommercialCode = commercial_code;
                dimensionData = zentaVio.Generic.LoadGenericDiagram(unitCode, string.Join(string.Empty, unitConfig.GetChosenOptions().ToArray()), string.Empty, "0", "0");
                nominalData = zentaVio.Generic.LoadGenericDiagram(unitCode, string.Join(string.Empty, unitConfig.GetChosenOptions().ToArray()), string.Empty, "1", "0");

                // aggiornamento dei nuovi controlli
                ctrls[0].value = nominalData[0];
                // Controls 0 and 2 both receive nominalData[0]; controls 1 and 3 receive the
                // second and third nominal values.
                ctrls[1].value = nominalData[1];
                ctrls[2].value = nominalData[0];
                ctrls[3].value = nominalData[2];
            }
            return;
        }

        private void calcWorkingModes() {
            // Cleared before either mode runs so only this run's messages remain; cooling and
            // heating then append to the same list, each tagged with its eCalcWhere.
            DS.Messages.Clear();

            if (DS.Results.Cooling.ToDo) {
                calcCooling(DS.Results.Cooling);
            }
            if (DS.Results.Heating.ToDo) {
                calcHeating(DS.Results.Heating);
            }
            return;
        }

        /// <summary>
        /// Status starts true and turns false only when the goal seek yields no step; the method
        /// then returns before induction, plenum pressure, dew point, sound and pressure drop are
        /// computed.
        /// </summary>
        private void calcCooling(zentaVio.Generic.sChilledBeam.UnitResults.Data data) {
            data.Status = true;

            // A room colder than the fresh air only warns; the calculation continues and
            // CapacityAir comes out negative.
            if (data.RoomTemperature < data.FreshAirTemperature) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    message = zentaVio.Generic.eCalcMessages.RoomTempLowerThanPrimary,
                    where = zentaVio.Generic.eCalcWhere.Cooling,
                    IsWarning = true
                });
            }

            // impostazione dei dati geometrici
            int lengthIndex = unitConfig.Indexes[unitConfig.GetKeyIndex("length")];
            int rodIndex = unitConfig.Indexes[unitConfig.GetKeyIndex("rod_size")];
            data.NominalLength = nominalLengths[lengthIndex];
            data.ActiveLength = nominalLengths[lengthIndex] - 0.22;
            data.NozzleRodType = nozzleRods[rodIndex];
            data.NozzleSpacing = nozzleSpacings[rodIndex];

            // calcolo della potenza in aria
            double airFlow = zentaVio.Generic.ConvertTo((double) data.FreshAirFlow, zentaVio.Generic.AldenexSystem.AirFlow, UnitsConversion.Unit.FlowRate.CubicMeterPerHour).Value / data.ActiveLength;
            // The per-metre airflow times ActiveLength restores the total flow, so the length
            // cancels. Example: 100 m³/h, 16 °C fresh air, 26 °C room gives 0.1 × 101325/(287.1 ×
            // 289.15) ≈ 0.1 × 1.2206, then × 1005 × 10 ≈ 1226.7, truncated to 1226.
            data.CapacityAir = (int) ((airFlow / 1000) * PRESSURE_AIR / (GAS_AIR * (data.FreshAirTemperature + 273.15)) * HEAT_CAPACITY_AIR * (data.RoomTemperature - data.FreshAirTemperature) * data.ActiveLength);

            // se la potenza in acqua viene calcolata tramite la portata massica, utilizza un goal seeking per calcolare il "dT" nelle condizioni impostate
            if (data.CalcMethod == zentaVio.Generic.sChilledBeam.UnitResults.Data.CalcWith.MassFlow) {
                // Receives the per-metre airflow and the known mass flow; the goal seek varies the
                // formula's input x, the water temperature step.
                var formula = new CoolingFormula {
                    ActiveLength = data.ActiveLength,
                    AirFlow = airFlow,
                    HeatCapacity = HEAT_CAPACITY_WATER,
                    NozzleDiameter = nozzleDiameters[rodIndex],
                    NozzleSpacing = data.NozzleSpacing,
                    RoomTemperature = data.RoomTemperature,
                    WaterMass = data.MassFlow,
                    WaterTemperature = data.WaterInletTemperature
                };

                GoalSeek goal = new GoalSeek(formula);

                // Calculate returns exactly 1000 when the capacity the correlation predicts for
                // step x equals x × mass flow × 4182, the capacity that step carries in the given
                // flow.
                GoalSeekResult result = goal.SeekResult(1000, 5);
                // With no input variable there is no step to use; Status false then makes
                // CalculateUnit return false.
                if (result.InputVariable == null) {
                    data.Status = false;
                    return;
                }
                data.ThermalStep = (double) result.InputVariable.Value;
                // The capacity follows from the found step as step × mass flow × specific heat,
                // truncated to int.
                data.CapacityWater = (int) (data.ThermalStep * data.MassFlow * HEAT_CAPACITY_WATER);

                // aggiornamento della temperatura di mandata
                data.WaterOutletTemperature = data.WaterInletTemperature + (formula.DeltaTheta == 0 ? 0 : data.ThermalStep);
            }
            else {
                // calcolo di deltaT termico in base alle condizioni impostate
                double deltaTheta = Math.Max(data.RoomTemperature - (data.WaterInletTemperature + (data.ThermalStep / 2)), 0);

                // ThermalStep is an input here. With room 26, inlet 14 and step 2, the mean water
                // temperature is 15, so deltaTheta is 11. The correlation combines nozzle diameter
                // and spacing, airflow^0.676 and deltaTheta raised to step^0.284, and divides by
                // the step.
                data.CapacityWater = (int) ((1 / data.ThermalStep) * ((28.3 * Math.Pow(0.849, nozzleDiameters[rodIndex])) + (0.132 * data.NozzleSpacing) - 1.3) * Math.Pow(airFlow, 0.676) * Math.Pow(deltaTheta, Math.Pow(data.ThermalStep, 0.284)) * data.ActiveLength);
                // Derived back from the truncated integer capacity, so MassFlow carries that
                // rounding.
                data.MassFlow = data.CapacityWater / data.ThermalStep / HEAT_CAPACITY_WATER;

                // aggiornamento della temperatura di mandata
                data.WaterOutletTemperature = data.WaterInletTemperature + (deltaTheta == 0 ? 0 : data.ThermalStep);
            }

            // Depends only on the rod: a 5 mm nozzle at 50 mm spacing gives 0.044 × 50 + 5.6 ×
            // 0.981^25 ≈ 2.2 + 3.47 ≈ 5.67.
            data.InductionRatio = (0.044 * data.NozzleSpacing) + (5.6 * Math.Pow(0.981, Math.Pow(nozzleDiameters[rodIndex], 2)));
            // Divides the per-metre airflow by the nozzle open area per metre, π r² × 2 / spacing
            // (millimetres converted to metres), then applies exponent 2.03 and factor 0.61; the
            // int cast truncates.
            data.PlenumPressure = (int) (Math.Pow((airFlow / 1000) / (Math.Pow(nozzleDiameters[rodIndex] / 1000d / 2, 2) * Math.PI * 2 / (data.NozzleSpacing / 1000d)), 2.03) * 0.61);

            // Neither plenum-pressure message sets IsWarning, unlike the room-temperature and dew
            // alerts.
            if (data.PlenumPressure < 50) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    message = zentaVio.Generic.eCalcMessages.MinAirFlow,
                    where = zentaVio.Generic.eCalcWhere.Cooling
                });
            }
            if (data.PlenumPressure >= 200) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    message = zentaVio.Generic.eCalcMessages.NozzleDropsTooHigh,
                    where = zentaVio.Generic.eCalcWhere.Cooling
                });
            }

            // calcolo della temperatura di rugiada e copertura dei valori
            data.DewTemperature = 243.12 * ((17.62 * data.RoomTemperature / (243.12 + data.RoomTemperature)) + Math.Log(data.RoomHumidity / 100)) / ((4283.7744 / (243.12 + data.RoomTemperature)) - Math.Log(data.RoomHumidity / 100));

            // Humidity is read in percent. 4283.7744 equals 17.62 × 243.12, so at 100 % humidity
            // the logarithms vanish and the dew point equals the room temperature. A dew point at
            // or above the inlet temperature only warns.
            if (data.DewTemperature >= data.WaterInletTemperature) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    IsWarning = true,
                    message = zentaVio.Generic.eCalcMessages.DewAlert,
                    where = zentaVio.Generic.eCalcWhere.Cooling
                });
            }

            // calcolo della potenza sonora
            data.SoundPower = (int) ((soundCoefficients[(int) soundLabels.a] * Math.Log(Math.Pow(data.PlenumPressure / 0.61, 0.4926108374384237))) - soundCoefficients[(int) soundLabels.K1_b1] + ((soundCoefficients[(int) soundLabels.k] * (Math.Log10(Math.Pow(nozzleDiameters[rodIndex] / 1000d / 2, 2) * Math.PI * 2 / (data.NozzleSpacing / 1000d) * 1000d) - Math.Log10(Math.Pow(0.0025, 2) * Math.PI * 2 / 0.05 * 1000d))) + soundCoefficients[(int) soundLabels.q]) + (soundCoefficients[(int) soundLabels.K1_b1] * Math.Exp(-soundCoefficients[(int) soundLabels.K2] * ((-data.ActiveLength / 0.98) + 2.836734693877551))));

            // perdita del carico dell'acqua
            data.PressureDrops = 0.000085624559679722d * data.ActiveLength / 0.98 * Math.Pow(data.MassFlow * 3600, 2);
        }

        /// <summary>
        /// Follows calcCooling with the heating correlation and opposite signs; a goal-seek failure
        /// likewise sets Status false and returns before the later results.
        /// </summary>
        private void calcHeating(zentaVio.Generic.sChilledBeam.UnitResults.Data data) {
            data.Status = true;

            // A room warmer than the fresh air only warns and the calculation continues.
            if (data.RoomTemperature > data.FreshAirTemperature) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    message = zentaVio.Generic.eCalcMessages.RoomTempGreaterThanPrimary,
                    where = zentaVio.Generic.eCalcWhere.Heating,
                    IsWarning = true
                });
            }

            // impostazione dei dati geometrici
            int lengthIndex = unitConfig.Indexes[unitConfig.GetKeyIndex("length")];
            int rodIndex = unitConfig.Indexes[unitConfig.GetKeyIndex("rod_size")];
            data.NominalLength = nominalLengths[lengthIndex];
            data.ActiveLength = nominalLengths[lengthIndex] - 0.22;
            data.NozzleRodType = nozzleRods[rodIndex];
            data.NozzleSpacing = nozzleSpacings[rodIndex];

            // calcolo della potenza in aria
            double airFlow = zentaVio.Generic.ConvertTo((double) data.FreshAirFlow, zentaVio.Generic.AldenexSystem.AirFlow, UnitsConversion.Unit.FlowRate.CubicMeterPerHour).Value / data.ActiveLength;
            // Negated after the int cast, so the value is positive when the fresh air is warmer
            // than the room.
            data.CapacityAir = ((int) ((airFlow / 1000) * PRESSURE_AIR / (GAS_AIR * (data.FreshAirTemperature + 273.15)) * HEAT_CAPACITY_AIR * (data.RoomTemperature - data.FreshAirTemperature) * data.ActiveLength)) * -1;

            // se la potenza in acqua viene calcolata tramite la portata massica, utilizza un goal seeking per calcolare il "dT" nelle condizioni impostate
            if (data.CalcMethod == zentaVio.Generic.sChilledBeam.UnitResults.Data.CalcWith.MassFlow) {
                // Set up like the cooling case; its Calculate uses a correlation linear in
                // deltaTheta with airflow^0.333.
                var formula = new HeatingFormula {
                    ActiveLength = data.ActiveLength,
                    AirFlow = airFlow,
                    HeatCapacity = HEAT_CAPACITY_WATER,
                    NozzleDiameter = nozzleDiameters[rodIndex],
                    NozzleSpacing = data.NozzleSpacing,
                    RoomTemperature = data.RoomTemperature,
                    WaterMass = data.MassFlow,
                    WaterTemperature = data.WaterInletTemperature
                };

                GoalSeek goal = new GoalSeek(formula);

                GoalSeekResult result = goal.SeekResult(1000, 5);
                if (result.InputVariable == null) {
                    data.Status = false;
                    return;
                }
                data.ThermalStep = (double) result.InputVariable.Value;
                data.CapacityWater = (int) (data.ThermalStep * data.MassFlow * HEAT_CAPACITY_WATER);

                // aggiornamento della temperatura di mandata
                data.WaterOutletTemperature = data.WaterInletTemperature - (formula.DeltaTheta == 0 ? 0 : data.ThermalStep);
            }
            else {
                // calcolo di deltaT termico in base alle condizioni impostate
                double deltaTheta = -Math.Min(data.RoomTemperature - (data.WaterInletTemperature + (data.ThermalStep / 2)), 0);

                // deltaTheta is how far the mean water temperature exceeds the room, or zero if it
                // doesn't. Room 20, inlet 40 and step 4 give mean 42 and deltaTheta 22, and the
                // outlet becomes 36 because heating subtracts the step.
                data.CapacityWater = (int) ((33.2 * Math.Pow(0.597, nozzleDiameters[rodIndex]) + 0.012 * data.NozzleSpacing + 5.3) * Math.Pow(airFlow, 0.333) * deltaTheta * data.ActiveLength);
                data.MassFlow = data.CapacityWater / data.ThermalStep / HEAT_CAPACITY_WATER;

                // aggiornamento della temperatura di mandata
                data.WaterOutletTemperature = data.WaterInletTemperature - (deltaTheta == 0 ? 0 : data.ThermalStep);
            }

            // Same induction and plenum-pressure expressions as in calcCooling; the two copies are
            // independent.
            data.InductionRatio = (0.044 * data.NozzleSpacing) + (5.6 * Math.Pow(0.981, Math.Pow(nozzleDiameters[rodIndex], 2)));
            data.PlenumPressure = (int) (Math.Pow((airFlow / 1000) / (Math.Pow(nozzleDiameters[rodIndex] / 1000d / 2, 2) * Math.PI * 2 / (data.NozzleSpacing / 1000d)), 2.03) * 0.61);

            if (data.PlenumPressure < 50) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    message = zentaVio.Generic.eCalcMessages.MinAirFlow,
                    where = zentaVio.Generic.eCalcWhere.Heating
                });
            }
            if (data.PlenumPressure >= 200) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    message = zentaVio.Generic.eCalcMessages.NozzleDropsTooHigh,
                    where = zentaVio.Generic.eCalcWhere.Heating
                });
            }

            // calcolo della temperatura di rugiada e copertura dei valori
            data.DewTemperature = 243.12 * ((17.62 * data.RoomTemperature / (243.12 + data.RoomTemperature)) + Math.Log(data.RoomHumidity / 100)) / ((4283.7744 / (243.12 + data.RoomTemperature)) - Math.Log(data.RoomHumidity / 100));
            // Heating also compares the dew point with the inlet temperature, using the same
            // formula as cooling.
            if (data.DewTemperature >= data.WaterInletTemperature) {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage {
                    IsWarning = true,
                    message = zentaVio.Generic.eCalcMessages.DewAlert,
                    where = zentaVio.Generic.eCalcWhere.Heating
                });
            }

            // calcolo della potenza sonora
            data.SoundPower = (int) ((soundCoefficients[(int) soundLabels.a] * Math.Log(Math.Pow(data.PlenumPressure / 0.61, 0.4926108374384237))) - soundCoefficients[(int) soundLabels.K1_b1] + ((soundCoefficients[(int) soundLabels.k] * (Math.Log10(Math.Pow(nozzleDiameters[rodIndex] / 1000d / 2, 2) * Math.PI * 2 / (data.NozzleSpacing / 1000d) * 1000d) - Math.Log10(Math.Pow(0.0025, 2) * Math.PI * 2 / 0.05 * 1000d))) + soundCoefficients[(int) soundLabels.q]) + (soundCoefficients[(int) soundLabels.K1_b1] * Math.Exp(-soundCoefficients[(int) soundLabels.K2] * ((-data.ActiveLength / 0.98) + 2.836734693877551))));

            // perdita del carico dell'acqua
            data.PressureDrops = 0.000085624559679722d * data.ActiveLength / 0.98 * Math.Pow(data.MassFlow * 3600, 2);
        }

        // classe goalseek per integrazione
        private class CoolingFormula : IGoalSeekAlgorithm {
            public double HeatCapacity { get; set; }
            public double NozzleDiameter { get; set; }
            public double NozzleSpacing { get; set; }
            public double ActiveLength { get; set; }
            public double AirFlow { get; set; }
            public double WaterTemperature { get; set; }
            public double WaterMass { get; set; }
            public double RoomTemperature { get; set; }

            /// <summary>
            /// Overwritten by every Calculate call; calcCooling reads it after the seek, so it
            /// reflects the last x evaluated.
            /// </summary>
            public double DeltaTheta { get; private set; }

            /// <summary>
            /// Divides the cooling correlation's capacity for step x by x × WaterMass ×
            /// HeatCapacity and scales by 1000. The correlation already carries a 1/x factor, so x
            /// appears twice in the denominator. DeltaTheta uses the mean water temperature inlet +
            /// x/2, clamped at zero.
            /// </summary>
            public decimal Calculate(decimal x) {
                DeltaTheta = Math.Max(RoomTemperature - (WaterTemperature + ((double) x / 2)), 0);
                return (decimal) ((1 / (double) x) * ((28.3 * Math.Pow(0.849, NozzleDiameter)) + (0.132 * NozzleSpacing) - 1.3) * Math.Pow(AirFlow, 0.676) * Math.Pow(DeltaTheta, Math.Pow((double) x, 0.284)) * ActiveLength / (double) x / (WaterMass) / HeatCapacity * 1000);
            }
        }

        private class HeatingFormula : IGoalSeekAlgorithm {
            public double HeatCapacity { get; set; }
            public double NozzleDiameter { get; set; }
            public double NozzleSpacing { get; set; }
            public double ActiveLength { get; set; }
            public double AirFlow { get; set; }
            public double WaterTemperature { get; set; }
            public double WaterMass { get; set; }
            public double RoomTemperature { get; set; }

            /// <summary>
            /// Overwritten by every Calculate call; calcHeating reads it to decide whether the
            /// outlet temperature moves by the step.
            /// </summary>
            public double DeltaTheta { get; private set; }

            /// <summary>
            /// Same ratio as CoolingFormula, built on the heating correlation. DeltaTheta is how
            /// far inlet + x/2 exceeds the room temperature, clamped at zero.
            /// </summary>
            public decimal Calculate(decimal x) {
                DeltaTheta = -Math.Min(RoomTemperature - (WaterTemperature + ((double) x / 2)), 0);
                return (decimal) ((33.2 * Math.Pow(0.597, NozzleDiameter) + 0.012 * NozzleSpacing + 5.3) * Math.Pow(AirFlow, 0.333) * DeltaTheta * ActiveLength / (double) x / WaterMass / HeatCapacity * 1000);
            }
        }
    }
}
